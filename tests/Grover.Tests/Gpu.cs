/*
 * Gives every test one MonoGame device and content manager, made lazily by a single worker thread.
 * Run queues a test body onto that thread, blocks until it ends and rethrows any failure on the
 * caller. Load and Frame turn a script into a TimeLine, step it to a given time and read the back
 * buffer. At, Center and Near then index and compare those pixel arrays. Test parallelisation is
 * turned off, so only one Run waits at a time.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Seldatec.Grover;
using Seldatec.Grover.GroverScript;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Grover.Tests
{
    /// <summary>
    /// One game window for all tests, on one thread, since the GL context belongs to the thread
    /// that made it. Timelines load from the test output's Content folder.
    /// </summary>
    static class Gpu
    {
        /// <summary>
        /// At and Center read pixel arrays as rows of Width, so both depend on these sizes matching
        /// the back buffer.
        /// </summary>
        public const int Width = 80;
        public const int Height = 60;

        public static GraphicsDeviceManager Manager;
        public static ContentManager Content;
        /// <summary>
        /// Work items for the graphics thread, taken in the order they were added.
        /// </summary>
        static readonly BlockingCollection<Action> s_work = new BlockingCollection<Action>();

        static Gpu()
        {
            new Thread(() =>
            {
                // GetConsumingEnumerable blocks while the queue is empty, so the thread waits for
                // work for the life of the process. IsBackground lets the process exit while it
                // waits.
                foreach (Action work in s_work.GetConsumingEnumerable()) work();
            }) { IsBackground = true }.Start();
        }

        public static void Run(Action test)
        {
            ExceptionDispatchInfo error = null;
            var done = new ManualResetEventSlim();
            s_work.Add(() =>
            {
                try
                {
                    // The first test to run creates the device on this thread, and the device is
                    // kept for every later test.
                    if (Manager == null)
                    {
                        var game = new Game();
                        Manager = new GraphicsDeviceManager(game) { PreferredBackBufferWidth = Width, PreferredBackBufferHeight = Height };
                        // Running one frame initialises the game, so the manager's graphics device
                        // exists before content or tests use it.
                        game.RunOneFrame();
                        Content = new ContentManager(game.Services, "Content");
                    }
                    test();
                }
                catch (Exception e)
                {
                    // An exception escaping here would end the worker thread's loop, and with it
                    // every later Run, so it is captured instead.
                    error = ExceptionDispatchInfo.Capture(e);
                }
                // Set comes after the catch, so the caller wakes whether the test passed or
                // failed.
                done.Set();
            });
            done.Wait();
            // Rethrows on the test's own thread with the original stack trace, so xunit reports
            // the failure there.
            error?.Throw();
        }

        public static TimeLine Load(string script)
        {
            var timeline = new TimeLine(new GGraphics(Manager, Width, Height), Content, new GScript(script));
            // Effects are loaded here, and the clock is set back to 0 so a new timeline does not
            // inherit the previous test's time.
            timeline.LoadTimelineEffects();
            PseudoGameTime.Change(0);
            return timeline;
        }

        /// <summary>
        /// Sets the clock, runs one Update and Draw, and returns the back buffer.
        /// </summary>
        public static Color[] Frame(TimeLine timeline, double seconds)
        {
            // Seconds are scaled by TimeLine.TimelineMultiplier into clock units. Clear comes
            // before Draw, so anything not drawn this frame reads as black.
            PseudoGameTime.Change((long)(seconds * TimeLine.TimelineMultiplier));
            timeline.Update();
            Manager.GraphicsDevice.Clear(Color.Black);
            timeline.Draw();
            var pixels = new Color[Width * Height];
            Manager.GraphicsDevice.GetBackBufferData(pixels);
            return pixels;
        }

        public static Color At(this Color[] pixels, int x, int y)
        {
            // Indexing is row-major, so (40,30) is index 30 * 80 + 40 = 2440.
            return pixels[y * Width + x];
        }

        /// <summary>
        /// The middle of the pixels within a few steps of the colour, or (-1,-1) where there are none.
        /// </summary>
        public static Vector2 Center(this Color[] pixels, Color color)
        {
            Vector2 sum = Vector2.Zero;
            int count = 0;
            for (int i = 0; i < pixels.Length; i++)
            {
                // A pixel matches when its three channel differences sum to less than 24, and
                // alpha is ignored. For example, (250,5,5) against red sums to 15 and counts.
                if (Math.Abs(pixels[i].R - color.R) + Math.Abs(pixels[i].G - color.G) + Math.Abs(pixels[i].B - color.B) < 24)
                {
                    sum += new Vector2(i % Width, i / Width);
                    count++;
                }
            }
            // The result is the mean column and row of the matching pixels, so it can fall between
            // pixels.
            return (count == 0) ? new Vector2(-1, -1) : sum / count;
        }

        public static void Near(Color expected, Color actual, int tolerance = 3)
        {
            // Each of R, G and B must be within the tolerance, 3 by default, and alpha is not
            // compared.
            Assert.True(Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance
                && Math.Abs(expected.B - actual.B) <= tolerance, "expected " + expected + ", got " + actual);
        }
    }
}

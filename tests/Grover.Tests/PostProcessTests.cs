/*
 * Checks the full-screen post-process effects by reading back whole frames. In RedThenBlue the
 * second scene starts at 2 - 1 = 1 second and its transition ends one second later, so the switch
 * runs from 1 to 2 seconds. Square puts a 20 by 20 rect in the middle of a 9-second scene,
 * followed by the effect under test. LiveSpriteBatches reads the device's private resource list to
 * check that a frame leaves no extra live SpriteBatch behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Grover.Tests
{
    /// <summary>
    /// The full-screen shaders, read back from the screen. A red scene is followed, one second
    /// overlapping, by a blue one that carries the transition.
    /// </summary>
    public class PostProcessTests
    {
        static Seldatec.Grover.TimeLine RedThenBlue(string transition)
        {
            return Gpu.Load("scene 2\neffect bgfade\nstart-color=#ff0000\nend-color=#ff0000\neffect fxrender\n"
                + "scene 2\noverlap 1\neffect bgfade\nstart-color=#0000ff\nend-color=#0000ff\n" + transition + "\nend=1");
        }

        static Seldatec.Grover.TimeLine Square(string effect)
        {
            // The rect is centred at (40,30), covering columns 30 to 50 and rows 20 to 40. The
            // nine-second scene outlasts every frame asked of it.
            return Gpu.Load("scene 9\n" + TimeLineTests.Black + "effect rect\nid=r\npos=(40,30)\nwidth=20\nheight=20\n" + effect);
        }

        [Fact]
        public void RenderCopiesTheSceneUnchanged()
        {
            Gpu.Run(() =>
            {
                var timeline = Gpu.Load("scene 1\neffect bgfade\nstart-color=#0ac81e\nend-color=#0ac81e\neffect fxrender");
                // Uses exact equality rather than Near, because fxrender must pass #0ac81e through
                // as (10,200,30) with no change.
                Assert.Equal(new Color(10, 200, 30), Gpu.Frame(timeline, 0.5).At(40, 30));
            });
        }

        [Fact]
        public void CrossfadeMixesTheScenes()
        {
            Gpu.Run(() =>
            {
                var timeline = RedThenBlue("effect fxcrossfade");
                // The screen is still red at 1 second, half of each at 1.5, with about 128 in red
                // and blue, and all blue at 2.
                Gpu.Near(Color.Red, Gpu.Frame(timeline, 1).At(40, 30));
                Gpu.Near(new Color(128, 0, 128), Gpu.Frame(timeline, 1.5).At(40, 30));
                Gpu.Near(Color.Blue, Gpu.Frame(timeline, 2).At(40, 30));
            });
        }

        [Fact]
        public void RadialBlurFadesThroughABlur()
        {
            Gpu.Run(() =>
            {
                // A full-height rect covering columns 55 to 65 is added to the blue scene under
                // the radial blur transition.
                var timeline = RedThenBlue("effect rect\nid=r\npos=(60,30)\nwidth=10\nheight=60\neffect fxradialblur");
                Color[] start = Gpu.Frame(timeline, 1);
                Gpu.Near(Color.Red, start.At(10, 30));
                Gpu.Near(Color.Red, start.At(50, 30));
                Color[] half = Gpu.Frame(timeline, 1.5);
                // Halfway through, the background is an even mix. Green light at x 68, past the
                // rect's edge at 65, shows the blur spreading it.
                Gpu.Near(new Color(128, 0, 128), half.At(10, 30));
                Assert.InRange(half.At(68, 30).G, 10, 100);
                // At 2 the transition is over and the rect shows as plain white.
                Gpu.Near(Color.White, Gpu.Frame(timeline, 2).At(60, 30));
            });
        }

        [Fact]
        public void TransitionFollowsTheMask()
        {
            Gpu.Run(() =>
            {
                var timeline = RedThenBlue("effect fxshader\nfx=transitionPostProcess\ntexturefilename=mask");
                // The mask decides where blue shows first: at 1.5 the left side at x 10 has
                // switched while x 70 is still red.
                Gpu.Near(Color.Red, Gpu.Frame(timeline, 1).At(10, 30));
                Color[] half = Gpu.Frame(timeline, 1.5);
                Gpu.Near(Color.Blue, half.At(10, 30));
                Gpu.Near(Color.Red, half.At(70, 30));
            });
        }

        static void Moves(string effect)
        {
            // The effect must change the picture between 0.1 and 0.2 seconds. Its frame at 0.1
            // must also differ from a plain fxrender of the same scene at that time.
            var timeline = Square(effect);
            Color[] first = Gpu.Frame(timeline, 0.1);
            Color[] later = Gpu.Frame(timeline, 0.2);
            Assert.NotEqual(first, later);
            Assert.NotEqual(Gpu.Frame(Square("effect fxrender"), 0.1), first);
        }

        [Fact]
        public void WiggleAndFlipMovePixelsOverTime()
        {
            Gpu.Run(() =>
            {
                Moves("effect fxwiggle\nspeed=1\namplitude-x=60\nradians-x=6");
                Moves("effect fxflip");
                var across = Square("effect fxwiggle\nspeed=1\nstyle=1\namplitude-x=60\namplitude-y=60\nradians-x=6\nradians-y=6");
                Color[] frame = Gpu.Frame(across, 0.1);
                // With style=1, rows 5 and 15 must match in every column. Both rows lie above the
                // square's undistorted rows 20 to 40.
                Assert.All(Enumerable.Range(0, Gpu.Width), x => Assert.Equal(frame.At(x, 5), frame.At(x, 15)));
            });
        }

        /// <summary>
        /// The SpriteBatches that are still reachable and not disposed, among the resources the
        /// device keeps track of.
        /// </summary>
        static int LiveSpriteBatches()
        {
            // The private fields _resources and _resourcesLock are found by reflection. The
            // device's own lock is held while the weak references are counted, so the list does
            // not change during the count.
            GraphicsDevice device = Gpu.Manager.GraphicsDevice;
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var resources = (List<WeakReference>)typeof(GraphicsDevice).GetField("_resources", flags).GetValue(device);
            lock (typeof(GraphicsDevice).GetField("_resourcesLock", flags).GetValue(device))
            {
                return resources.Count(r => r.Target is SpriteBatch batch && !batch.IsDisposed);
            }
        }

        [Fact]
        public void FramesFreeTheirSpriteBatches()
        {
            Gpu.Run(() =>
            {
                foreach (var timeline in new[] { Square("effect fxrender"), Square("effect fxwiggle\nspeed=1\namplitude-x=60\nradians-x=6"),
                    Square("effect fxflip"), Square("effect fxblurbloom"), RedThenBlue("effect fxcrossfade"), RedThenBlue("effect fxradialblur"),
                    RedThenBlue("effect fxshader\nfx=transitionPostProcess\ntexturefilename=mask") })
                {
                    // A first frame at 1.2 lets each timeline create what it needs before
                    // counting, so only the frame at 1.4 can change the count.
                    Gpu.Frame(timeline, 1.2);
                    // A collection would let a lost SpriteBatch drop out of the count.
                    Assert.True(GC.TryStartNoGCRegion(64 << 20));
                    int before = LiveSpriteBatches();
                    Gpu.Frame(timeline, 1.4);
                    int after = LiveSpriteBatches();
                    GC.EndNoGCRegion();
                    // A higher count after the frame means a SpriteBatch from that frame was left
                    // undisposed.
                    Assert.Equal(before, after);
                }
            });
        }

        [Fact]
        public void BlurBloomSpreadsASharpEdge()
        {
            Gpu.Run(() =>
            {
                // Column 25 is 5 pixels left of the square's edge at 30, so red there shows the
                // bloom spreading the edge. The centre stays white and the far corner black.
                Color[] frame = Gpu.Frame(Square("effect fxblurbloom"), 0.1);
                Assert.True(frame.At(25, 30).R > 40);
                Gpu.Near(Color.White, frame.At(40, 30));
                Gpu.Near(Color.Black, frame.At(5, 5));
            });
        }
    }
}

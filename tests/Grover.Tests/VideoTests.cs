/*
 * Video playback test. It builds a two-second clip with the ffmpeg command-line tool, writes a
 * matching .xnb beside it, and plays the clip through a looping video effect. The video advances
 * in real time while frames are rendered at chosen pseudo times, so the test sleeps to keep both
 * clocks together.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

namespace Grover.Tests
{
    public class VideoTests
    {
        /// <summary>
        /// A clip of a red second then a blue one, and its .xnb as MonoGame 3.8.3's content
        /// builder writes it (size, length and frame rate left at 0).
        /// </summary>
        static void MakeClip()
        {
            string clip = Path.Combine(System.AppContext.BaseDirectory, "Content", "clip.mp4");
            // Output is a 32×24 clip at 10 frames per second: one red second, then one blue
            // second.
            var ffmpeg = Process.Start("ffmpeg", new[] { "-v", "error", "-y", "-f", "lavfi", "-i", "color=red:s=32x24:r=10:d=1",
                "-f", "lavfi", "-i", "color=blue:s=32x24:r=10:d=1", "-filter_complex", "[0][1]concat=n=2:v=1", "-pix_fmt", "yuv420p", clip });
            ffmpeg.WaitForExit();
            ProgramTests.WriteXnb(Path.ChangeExtension(clip, ".xnb"), new[] { "Microsoft.Xna.Framework.Content.VideoReader",
                "Microsoft.Xna.Framework.Content.StringReader", "Microsoft.Xna.Framework.Content.Int32Reader",
                "Microsoft.Xna.Framework.Content.SingleReader" }, w =>
            {
                // Each value is preceded by its reader's 1-based place in the list above: 2 for
                // the string, 3 for each Int32 and 4 for the Single.
                w.Write7BitEncodedInt(2);
                w.Write("clip.mp4");
                for (int i = 0; i < 3; i++)
                {
                    w.Write7BitEncodedInt(3);
                    w.Write(0);
                }
                w.Write7BitEncodedInt(4);
                w.Write(0f);
                w.Write7BitEncodedInt(3);
                w.Write(0);
            });
        }

        [Fact]
        public void VideoShowsTheFrameForTheTimeAndLoops()
        {
            MakeClip();
            Gpu.Run(() =>
            {
                var timeline = Gpu.Load("scene 4\n" + TimeLineTests.Black
                    + "effect video\nfilename=clip\nid=v\npos=(40,30)\nwidth=32\nheight=24\nloop=true\nend=3\neffect fxrender");
                var played = Stopwatch.StartNew();
                Gpu.Near(Color.Red, Gpu.Frame(timeline, 0).At(40, 30), 8);
                Thread.Sleep(1300);
                Gpu.Near(Color.Blue, Gpu.Frame(timeline, 1.3).At(40, 30), 8);
                // The sleep subtracts time already spent rendering, so real playback is near 2.3
                // s. Looping has then wrapped back into the red second.
                Thread.Sleep(2300 - (int)played.ElapsedMilliseconds);
                Gpu.Near(Color.Red, Gpu.Frame(timeline, 2.3).At(40, 30), 8);
                // After end=3 the video is gone and the black background shows.
                Gpu.Near(Color.Black, Gpu.Frame(timeline, 3.1).At(40, 30));
            });
        }
    }
}

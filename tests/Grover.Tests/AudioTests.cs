using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Grover.Tests
{
    public class AudioTests
    {
        /// <summary>
        /// The loudest sample of each run of sound in a recording; 2000 silent samples end a run.
        /// </summary>
        static List<int> Bursts(string wav)
        {
            byte[] bytes = File.ReadAllBytes(wav);
            // The +8 skips the "data" tag and its 4-byte size. The samples after it are read as
            // 16-bit values.
            int data = bytes.AsSpan().IndexOf("data"u8) + 8;
            var peaks = new List<int>();
            // The count starts high so that the first loud sample opens a run. Otherwise peaks[^1]
            // would run on an empty list.
            int quiet = 1 << 20;
            for (int i = data; i + 1 < bytes.Length; i += 2)
            {
                // The cast to int comes before Abs, so -32768 gives 32768 and not an overflow.
                int level = Math.Abs((int)BitConverter.ToInt16(bytes, i));
                if (level < 200)
                {
                    quiet++;
                    continue;
                }
                if (quiet > 2000) peaks.Add(0);
                peaks[^1] = Math.Max(peaks[^1], level);
                quiet = 0;
            }
            return peaks;
        }

        [Fact]
        public void SoundPlaysAtItsVolume()
        {
            string wav = Path.Combine(Directory.CreateTempSubdirectory().FullName, "out.wav");
            using var demo = ProgramTests.Start("scene 2\neffect sound\nfilename=beep\neffect sound\nfilename=beep\nvolume=0.25\nstart=1", wav);
            Assert.True(demo.WaitForExit(30000));
            Assert.DoesNotContain("Grover FAIL!", demo.StandardError.ReadToEnd());
            List<int> bursts = Bursts(wav);
            Assert.Equal(2, bursts.Count);
            Assert.InRange(bursts[1] / (double)bursts[0], 0.2, 0.3);
        }

        [Fact]
        public void SongStartsFadesAndEnds()
        {
            Gpu.Run(() =>
            {
                Environment.CurrentDirectory = AppContext.BaseDirectory;
                // MediaPlayer is static, so the volume is reset here. The fade starts from this
                // value.
                MediaPlayer.Volume = 1;
                var timeline = Gpu.Load("scene 4\neffect songstart\nfilename=song\neffect songvolume\nvolume=0.2\nend=2\neffect songend\nstart=2");
                Gpu.Frame(timeline, 0);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Gpu.Frame(timeline, 1);
                // Halfway through a fade from 1 to 0.2 over seconds 0 to 2: 1 - 0.8 * 0.5 = 0.6.
                Assert.Equal(0.6f, MediaPlayer.Volume, 0.01f);
                Gpu.Frame(timeline, 2);
                Assert.Equal(0.2f, MediaPlayer.Volume, 0.01f);
                Gpu.Frame(timeline, 3);
                // songend fades the 0.2 left by songvolume down to 0 over seconds 2 to 4. At 3 it
                // is halfway, giving 0.1, and the song still plays.
                Assert.Equal(0.1f, MediaPlayer.Volume, 0.01f);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Gpu.Frame(timeline, 4);
                Assert.Equal(0f, MediaPlayer.Volume, 0.01f);
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            });
        }
    }
}

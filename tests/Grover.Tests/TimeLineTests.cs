/*
 * Tests for the timeline. They move a shared pseudo game clock by hand and load small scene
 * scripts through Gpu.Load inside Gpu.Run. Each test then checks either the scene names found in
 * Debug.CurrentScene after Update or pixels of rendered frames. Every check sets the time first,
 * so results depend on the times in the script.
 */
using System;
using Microsoft.Xna.Framework;
using Seldatec.Grover;
using Xunit;

namespace Grover.Tests
{
    public class TimeLineTests
    {
        /// <summary>
        /// A black-to-black background fade, prepended to scripts so that pixels not drawn by the
        /// effect under test read black.
        /// </summary>
        public const string Black = "effect bgfade\nstart-color=#000000\nend-color=#000000\n";

        [Fact]
        public void ClockRatioIsHeldWithinItsSpan()
        {
            // The clock spans pseudo times 1000000 to 3000000, so 2000000 lies halfway and gives
            // 0.5.
            var clock = new EffectClock(1000000, 3000000);
            PseudoGameTime.Change(1000000);
            Assert.Equal(0f, clock.RatioComplete);
            PseudoGameTime.Change(2000000);
            Assert.Equal(0.5f, clock.RatioComplete);
            Assert.Equal(1000000L, clock.TimeElapsed);
            PseudoGameTime.Change(3000000);
            Assert.Equal(1f, clock.RatioComplete);
            // Times past the end or before the start clamp the ratio to 1 or 0.
            PseudoGameTime.Change(9000000);
            Assert.Equal(1f, clock.RatioComplete);
            PseudoGameTime.Change(0);
            Assert.Equal(0f, clock.RatioComplete);
            // A zero-length span counts as already complete.
            Assert.Equal(1f, new EffectClock(5, 5).RatioComplete);
        }

        [Fact]
        public void UnknownEffectIsNamed()
        {
            Gpu.Run(() =>
            {
                // Loading a script with an unknown effect type throws, and the message must name
                // that type.
                var error = Assert.Throws<ApplicationException>(() => Gpu.Load("scene 1\neffect nosuch"));
                Assert.Contains("nosuch", error.Message);
            });
        }

        static string ScenesAt(Seldatec.Grover.TimeLine timeline, double seconds)
        {
            // Seconds are scaled by TimeLine.TimelineMultiplier into pseudo time before Update, so
            // scenes are reported for that instant.
            PseudoGameTime.Change((long)(seconds * TimeLine.TimelineMultiplier));
            timeline.Update();
            return Debug.CurrentScene;
        }

        [Fact]
        public void ScenesLieEndToEndWithOverlap()
        {
            Gpu.Run(() =>
            {
                // Expected spans: a covers 0–2 s, overlap pulls the 3 s scene back to 1–4 s, the
                // next covers 4–6 s and b covers 6–7 s. Unnamed scenes are reported by number, and
                // at 4 s two scenes show.
                var timeline = Gpu.Load("scene 2 a\nscene 3\noverlap 1\nscene 2\nscene 1 b");
                Assert.Equal("a ", ScenesAt(timeline, 0.5));
                Assert.Equal("a 1 ", ScenesAt(timeline, 1.5));
                Assert.Equal("1 ", ScenesAt(timeline, 3));
                Assert.Equal("1 2 ", ScenesAt(timeline, 4));
                Assert.Equal("b ", ScenesAt(timeline, 6.5));
                Assert.True(timeline.Update());
                PseudoGameTime.Change(7100000);
                // Just past the 7 s total, Update reports the show finished.
                Assert.False(timeline.Update());
            });
        }

        [Fact]
        public void BangLabelRestartsTheShowThere()
        {
            Gpu.Run(() =>
            {
                // Playback begins at the scene labelled with a bang, so the 5 s scene before it
                // never plays.
                var timeline = Gpu.Load("scene 5 skipped\nscene 2 !start\nscene 1");
                Assert.Equal("!start ", ScenesAt(timeline, 0.5));
                Assert.Equal("1 ", ScenesAt(timeline, 2.5));
            });
        }

        [Fact]
        public void GotoJumpsBackAndReplaysTheScene()
        {
            Gpu.Run(() =>
            {
                var timeline = Gpu.Load("scene 2 loop\n" + Black + "effect sprite\nid=a\nfilename=red\npos=(40,30)\nend=1\neffect fxrender\nscene 1\ngoto loop");
                Assert.Equal(new Vector2(40, 30), Gpu.Frame(timeline, 0.5).Center(Color.Red), new Tolerance());
                // Past the sprite's end=1, no red is found and Center gives (-1, -1).
                Assert.Equal(new Vector2(-1, -1), Gpu.Frame(timeline, 1.5).Center(Color.Red));
                Assert.Equal("1 ", ScenesAt(timeline, 2.5));
                // Reaching goto rewinds pseudo time to zero, so the looped scene plays again from
                // its start.
                Assert.Equal(0, PseudoGameTime.Time);
                Assert.Equal(new Vector2(40, 30), Gpu.Frame(timeline, 0.5).Center(Color.Red), new Tolerance());
            });
        }

        [Fact]
        public void StartAndEndTimeAnEffectWithinItsScene()
        {
            Gpu.Run(() =>
            {
                // The 3 s scene runs from 1 to 4 s, with its fade timed 1–2 s into it. At 1.5 s it
                // is still black, at 2.5 s it is halfway (128, 0, 0), and at 3.5 s it is red.
                var timeline = Gpu.Load("scene 1\nscene 3\n" + Black + "effect bgfade\nstart-color=#000000\nend-color=#ff0000\nstart=1\nend=2\neffect fxrender");
                Gpu.Near(Color.Black, Gpu.Frame(timeline, 1.5).At(5, 5));
                Gpu.Near(new Color(128, 0, 0), Gpu.Frame(timeline, 2.5).At(5, 5));
                Gpu.Near(Color.Red, Gpu.Frame(timeline, 3.5).At(5, 5));
            });
        }
    }

    /// <summary>
    /// Positions found from pixels match to a pixel.
    /// </summary>
    class Tolerance : System.Collections.Generic.IEqualityComparer<Vector2>
    {
        public bool Equals(Vector2 a, Vector2 b)
        {
            // A radius of 1.5 accepts a one-pixel diagonal offset, since √2 ≈ 1.41.
            return Vector2.Distance(a, b) <= 1.5f;
        }

        public int GetHashCode(Vector2 v)
        {
            // A constant hash puts every vector in one bucket, so only Equals decides matches.
            return 0;
        }
    }
}

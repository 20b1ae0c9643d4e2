/*
 * Runs each effect type through a full TimeLine and checks the 80 by 60 back buffer that Gpu.Frame
 * returns. Checks sample single pixels, count lit pixels or find the centre of a colour. Load
 * wraps the effects between TimeLineTests.Black and an fxrender effect in a scene of the given
 * length, so the scene's drawing reaches the screen. Each Frame call updates the same timeline, so
 * a test asks for its frames in rising time order and calls Reset to replay. The last three tests
 * go below TimeLine and build a TimeScene, a SpriteTable or the Debug overlay directly.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Seldatec.Grover;
using Seldatec.Grover.GroverScript;
using Seldatec.Grover.Sprites;
using Xunit;

namespace Grover.Tests
{
    /// <summary>
    /// Each effect through TimeLine, on a black background copied to the screen by fxrender.
    /// </summary>
    public class EffectTests
    {
        /// <summary>
        /// The seconds value becomes the scene line, so Load(x, 1) gives "scene 1". The default of
        /// 4 outlasts every frame asked of a Load in these tests, which go up to 3 seconds.
        /// </summary>
        static TimeLine Load(string effects, int seconds = 4)
        {
            return Gpu.Load("scene " + seconds + "\n" + TimeLineTests.Black + effects + "\neffect fxrender");
        }

        /// <summary>
        /// Comparer handed to Assert.Equal for Vector2 centres found by Center, which averages
        /// pixel coordinates and so can fall between whole pixels.
        /// </summary>
        static readonly Tolerance Px = new Tolerance();

        [Fact]
        public void BackgroundFadesBetweenColours()
        {
            Gpu.Run(() =>
            {
                // start-color is written as an RGB triple and end-color as hex, so both colour
                // forms are read. Over two seconds from blue to red, the midpoint at 1 second has
                // red and blue at about 255 * 0.5 ≈ 128 and green at 0.
                var timeline = Gpu.Load("scene 2\neffect bgfade\nstart-color=(0,0,255)\nend-color=#ff0000\neffect fxrender");
                Gpu.Near(Color.Blue, Gpu.Frame(timeline, 0).At(40, 30));
                Gpu.Near(new Color(128, 0, 128), Gpu.Frame(timeline, 1).At(40, 30));
            });
        }

        [Fact]
        public void ShapesDrawAndBlurTheirTrail()
        {
            Gpu.Run(() =>
            {
                var timeline = Load("effect rect\nid=r\npos=(20,20)\nwidth=10\nheight=10\ncolor=#00ff00\n"
                    + "effect circle\nid=c\npos=(55,35)\nradius=8\ncolor=#0000ff");
                // Shapes are placed by their centre. The 10 by 10 rect at (20,20) covers 15 to 25,
                // so (16,16) is inside and (26,26) is outside. The circle of radius 8 at (55,35)
                // covers (55,28), which is 7 above, but not (48,28), which is about 9.9 away
                // diagonally.
                Color[] frame = Gpu.Frame(timeline, 0.5);
                Gpu.Near(Color.Lime, frame.At(16, 16));
                Gpu.Near(Color.Black, frame.At(26, 26));
                Gpu.Near(Color.Blue, frame.At(55, 35));
                Gpu.Near(Color.Blue, frame.At(55, 28));
                Gpu.Near(Color.Black, frame.At(48, 28));

                // With a one-second scene, the rect is expected near x 40 at 0.5 seconds: 10 + 60
                // * 0.5.
                timeline = Load("effect rect\nid=r\npos=(10,30)\nwidth=4\nheight=4\nblur=true\nblur-frames=4\nblur-delay=3\n"
                    + "effect smove\nid=r\nstart-pos=(10,30)\nend-pos=(70,30)", 1);
                // Every tenth of a second is drawn in turn, so the blur has the earlier positions
                // (10, 16, 22, 28, 34) to trail behind the current one at 40. Only the last frame
                // is kept.
                for (int i = 0; i <= 5; i++) frame = Gpu.Frame(timeline, i / 10.0);
                Assert.True(frame.At(40, 30).R > 100);
                // (22,30) is where the rect sat at 0.2 seconds, so only a faded copy may remain
                // there, while (12,30) near the start must be black.
                Assert.InRange(frame.At(22, 30).R, 10, 60);
                Gpu.Near(Color.Black, frame.At(12, 30));
            });
        }

        [Fact]
        public void ImagesShowHideAndChangeOrder()
        {
            Gpu.Run(() =>
            {
                // Sprites a and b share the spot (20,20) and end at 1 second; c and d overlap
                // around x 41, with d added after c. sz raises c at 1 second and lowers it at 2.
                // sshow moves a to (60,40) from 1.5, and shide hides it at 2.5.
                var timeline = Load("effect sprite\nid=a\nfilename=red\npos=(20,20)\nend=1\n"
                    + "effect sshow\nid=a\npos=(60,40)\nstart=1.5\neffect shide\nid=a\nstart=2.5\n"
                    + "effect sprite\nid=b\nfilename=blue\npos=(20,20)\nend=1\n"
                    + "effect sprite\nid=c\nfilename=blue\npos=(40,30)\neffect sprite\nid=d\nfilename=green\npos=(42,30)\n"
                    + "effect sz\nid=c\nto-front=true\nstart=1\neffect sz\nid=c\nto-back=true\nstart=2");
                Color[] frame = Gpu.Frame(timeline, 0.5);
                // At 0.5 the later-added sprite of each overlapping pair is on top: b over a, and
                // d over c.
                Gpu.Near(Color.Blue, frame.At(20, 20));
                Gpu.Near(Color.Lime, frame.At(41, 30));
                frame = Gpu.Frame(timeline, 1.2);
                // Both sprites at (20,20) ended at 1 second, and c was brought to the front at 1.
                Gpu.Near(Color.Black, frame.At(20, 20));
                Gpu.Near(Color.Blue, frame.At(41, 30));
                frame = Gpu.Frame(timeline, 2);
                // sshow brings a back after its end at 1, now centred at (60,40). Sending c to the
                // back at 2 leaves d showing again.
                Assert.Equal(new Vector2(60, 40), frame.Center(Color.Red), Px);
                Gpu.Near(Color.Lime, frame.At(41, 30));
                // Center returns (-1,-1) when no pixel matches, so after shide at 2.5 no red may
                // be left.
                Assert.Equal(new Vector2(-1, -1), Gpu.Frame(timeline, 3).Center(Color.Red));
            });
        }

        static int Lit(Color[] frame)
        {
            // Counts pixels whose red channel is above 128, used as a measure of how much is
            // drawn.
            return frame.Count(c => c.R > 128);
        }

        [Fact]
        public void TextShowsAndUpdates()
        {
            Gpu.Run(() =>
            {
                // The text starts as one narrow letter centred on screen and is replaced by four
                // wide ones at 1 second. The text effect ends at 2.
                var timeline = Load("effect text\nid=t\ntext=I\nfont=debug\npos=centre\nend=2\neffect updatetext\nid=t\ntext=WWWW\nstart=1");
                int before = Lit(Gpu.Frame(timeline, 0.5));
                // pos=centre on an 80-wide screen puts the text's middle at x 40, give or take 2.
                Assert.InRange(Gpu.Frame(timeline, 0.5).Center(Color.White).X, 38, 42);
                Assert.True(before > 5);
                // Four W letters must light more than four times the pixels of one I, which shows
                // the update replaced the text. After the end at 2, nothing may be lit.
                Assert.True(Lit(Gpu.Frame(timeline, 1.5)) > 4 * before);
                Assert.Equal(0, Lit(Gpu.Frame(timeline, 2.5)));
            });
        }

        [Fact]
        public void SpriteMovesSwingsAndZooms()
        {
            Gpu.Run(() =>
            {
                // smove takes a from (10,10) to (50,30) over two seconds, after which sswing and
                // szoom start at 2.
                var timeline = Load("effect sprite\nid=a\nfilename=red\npos=(0,0)\neffect smove\nid=a\nstart-pos=(10,10)\nend-pos=(50,30)\nend=2\n"
                    + "effect sswing\nid=a\nstart-off=(0,5)\nend-off=(0,5)\nstart=2\nend=3\n"
                    + "effect szoom\nid=a\nstart-scale=(1,1)\nend-scale=(3,3)\nstart=2");
                // Halfway through the move, at 1 second, the centre is ((10 + 50) / 2, (10 + 30) /
                // 2) = (30, 20).
                Assert.Equal(new Vector2(30, 20), Gpu.Frame(timeline, 1).Center(Color.Red), Px);
                Gpu.Frame(timeline, 2.2);
                Color[] frame = Gpu.Frame(timeline, 2.4);
                // The zoomed pixel count below must lie from 100 to 144, that is 10 squared to 12
                // squared, around the expected 11 pixels a side.
                Assert.Equal(new Vector2(50, 40), frame.Center(Color.Red), Px);
                // start-scale 1 to end-scale 3 at ratio 0.2: 8 pixels wide becomes 11.
                Assert.InRange(frame.Count(c => c.R > 128), 100, 144);

                // One step without ping-pong reaches the end offset and the end scale.
                timeline = Load("effect sprite\nid=a\nfilename=red\npos=(20,30)\neffect sswing\nid=a\nstart-off=(0,0)\nend-off=(10,0)\nsteps=1\ndelay=1\n"
                    + "effect szoom\nid=a\nstart-scale=(1,1)\nend-scale=(2,2)\nsteps=1\ndelay=1");
                frame = Gpu.Frame(timeline, 0.6);
                // The end offset (10,0) added to pos (20,30) gives (30,30).
                Assert.Equal(new Vector2(30, 30), frame.Center(Color.Red), Px);
                // Scale 2 makes the 8-pixel sprite 16 wide, and the range 225 to 289 is 15 squared
                // to 17 squared.
                Assert.InRange(frame.Count(c => c.R > 128), 225, 289);
            });
        }

        [Fact]
        public void PlotStepsThroughPointsAndReplays()
        {
            Gpu.Run(() =>
            {
                // The sprite's own pos (40,50) is never checked, because splot moves it along four
                // points, all at y 20.
                var timeline = Load("effect sprite\nid=a\nfilename=red\npos=(40,50)\neffect splot\nid=a\ndelay=1\npoints=(10:30:50:70,20:20:20:20)");
                // Each checked frame lands on the next point: 30, then 50, then 70, then back to
                // the first point at 10, so the path wraps.
                Assert.Equal(new Vector2(30, 20), Gpu.Frame(timeline, 0.1).Center(Color.Red), Px);
                Assert.Equal(new Vector2(50, 20), Gpu.Frame(timeline, 0.6).Center(Color.Red), Px);
                Assert.Equal(new Vector2(70, 20), Gpu.Frame(timeline, 1.1).Center(Color.Red), Px);
                Assert.Equal(new Vector2(10, 20), Gpu.Frame(timeline, 1.6).Center(Color.Red), Px);
                // Reset rewinds the plot, so the same time of 0.1 again gives the second point,
                // 30.
                timeline.Reset();
                Assert.Equal(new Vector2(30, 20), Gpu.Frame(timeline, 0.1).Center(Color.Red), Px);
            });
        }

        [Fact]
        public void JitterStaysWithinItsRange()
        {
            Gpu.Run(() =>
            {
                // x-range and y-range of 30 bound the jitter. The test measures the offset from
                // the centre at 0 to the centre at 1 second.
                var timeline = Load("effect sprite\nid=a\nfilename=red\npos=(20,15)\neffect sjitter\nid=a\nx-range=30\ny-range=30\nend=1");
                Vector2 start = Gpu.Frame(timeline, 0).Center(Color.Red);
                Vector2 moved = Gpu.Frame(timeline, 1).Center(Color.Red) - start;
                // A zero offset would mean no jitter happened. Each component must also lie from 0
                // to 30, the configured ranges.
                Assert.NotEqual(Vector2.Zero, moved);
                Assert.InRange(moved.X, 0, 30);
                Assert.InRange(moved.Y, 0, 30);
            });
        }

        [Fact]
        public void SpriteFadesItsTint()
        {
            Gpu.Run(() =>
            {
                var timeline = Load("effect sprite\nid=a\nfilename=white\npos=(40,30)\neffect sfade\nid=a\nstart-color=#ffffff\nend-color=#000000\nend=2");
                // Tinting a white sprite from #ffffff to #000000 over 2 seconds gives mid-grey at
                // 1 second, about 255 * 0.5 ≈ 128 per channel.
                Gpu.Near(new Color(128, 128, 128), Gpu.Frame(timeline, 1).At(40, 30));

                // Stepped without ping-pong: half, then the end colour, then back to the start.
                timeline = Load("effect sprite\nid=a\nfilename=white\npos=(40,30)\neffect sfade\nid=a\nstart-color=#ffffff\nend-color=#000000\nsteps=2\ndelay=1");
                // With steps=2, each step moves the channels by half of 255, so the first step
                // lands on 128 and the second on 0.
                Gpu.Near(new Color(128, 128, 128), Gpu.Frame(timeline, 0.6).At(40, 30));
                Gpu.Near(Color.Black, Gpu.Frame(timeline, 1.1).At(40, 30));
                Gpu.Near(Color.White, Gpu.Frame(timeline, 1.6).At(40, 30));
            });
        }

        [Fact]
        public void ParticlesSpreadThenVanish()
        {
            Gpu.Run(() =>
            {
                // Emits 30 particles from (40,30) in a 3-second scene, each living for age 1.
                var timeline = Load("effect particle\nid=p\nfilename=white\npos=(40,30)\ncount=30\ndensity=20\nage=1", 3);
                Gpu.Frame(timeline, 0);
                Color[] frame = Gpu.Frame(timeline, 0.3);
                // i % Gpu.Width is the pixel's column. Some lit pixel more than 4 columns from x
                // 40 shows that particles have left the emitter.
                Assert.Contains(Enumerable.Range(0, frame.Length), i => frame[i].R > 20 && Math.Abs(i % Gpu.Width - 40) > 4);
                // By 1.5 seconds, past age 1, no pixel may have any red.
                Assert.Equal(0, Gpu.Frame(timeline, 1.5).Count(c => c.R > 0));
            });
        }

        [Fact]
        public void BlurReplacesAPlainSpriteOfTheSameId()
        {
            Gpu.Run(() =>
            {
                // Each shape appears twice under the same id, the second copy with blur. Under the
                // test's premise, the blurred copy replaces the plain one, and the frame must
                // still show each shape's colour.
                const string blur = "blur=true\nblur-frames=4\nblur-delay=3\n";
                string rect = "effect rect\nid=r\npos=(10,10)\nwidth=6\nheight=6\ncolor=#00ff00\n";
                string circle = "effect circle\nid=c\npos=(70,10)\nradius=4\ncolor=#0000ff\n";
                string sprite = "effect sprite\nid=s\nfilename=red\npos=(10,50)\n";
                string text = "effect text\nid=t\ntext=I\nfont=debug\npos=(60,45)\n";
                var timeline = Load(rect + rect + blur + circle + circle + blur + sprite + sprite + blur + text + text + blur);
                Color[] frame = Gpu.Frame(timeline, 0.5);
                Gpu.Near(Color.Lime, frame.At(10, 10));
                Gpu.Near(Color.Blue, frame.At(70, 10));
                Gpu.Near(Color.Red, frame.At(10, 50));
                Assert.Contains(Enumerable.Range(0, frame.Length), i => frame[i].B > 128 && i % Gpu.Width > 50 && i / Gpu.Width > 35);
            });
        }

        [Fact]
        public void ExpiredParticlesLeaveTheSpriteTable()
        {
            Gpu.Run(() =>
            {
                // The scene is built by hand, without a TimeLine, so scene.Sprites can be checked
                // directly after the updates.
                var scene = new TimeScene { EndTime = 3000000, Graphics = new GGraphics(Gpu.Manager, Gpu.Width, Gpu.Height) };
                var node = new GScript("scene 3\neffect particle\nid=p\nfilename=white\npos=(40,30)\ncount=30\ndensity=20\nage=1").Scenes[0].Effects[0];
                // EffectFactory turns the parsed particle node into the scene's event.
                scene.Events.Add(new EffectFactory(scene.Graphics, Gpu.Content).Create(node, scene));
                // Makes 21 updates, with the clock going from 0 to 1,000,000 in steps of 50,000.
                for (int t = 0; t <= 20; t++)
                {
                    PseudoGameTime.Change(t * 50000);
                    scene.Update();
                }
                // Particle sprites are named "p__" plus their index, 0 to 29 for count=30, and
                // none may remain in the table.
                Assert.All(Enumerable.Range(0, 30), i => Assert.False(scene.Sprites.Contains("p__" + i)));
            });
        }

        [Fact]
        public void RemovedSpriteIsNoLongerDrawn()
        {
            Gpu.Run(() =>
            {
                // Exercises SpriteTable alone: a visible sprite that is added and then removed
                // must not be drawn by Render.
                var sprites = new SpriteTable();
                var texture = Gpu.Content.Load<Texture2D>("red");
                sprites.Add("a", new ImageSprite(texture, new Vector2(20, 20)) { Visible = true });
                sprites.Remove("a");
                var batch = new SpriteBatch(Gpu.Manager.GraphicsDevice);
                // The back buffer is cleared first, so a black pixel at (20,20) can only mean the
                // sprite was not drawn.
                Gpu.Manager.GraphicsDevice.Clear(Color.Black);
                batch.Begin();
                sprites.Render(batch);
                batch.End();
                batch.Dispose();
                var frame = new Color[Gpu.Width * Gpu.Height];
                Gpu.Manager.GraphicsDevice.GetBackBufferData(frame);
                Gpu.Near(Color.Black, frame.At(20, 20));
            });
        }

        [Fact]
        public void DebugOverlayShowsOverTheShow()
        {
            Gpu.Run(() =>
            {
                // Sets a solid red background with the debug flag on. The overlay is then drawn
                // over the finished frame with no clear in between.
                var timeline = Gpu.Load("debug true\nscene 2\neffect bgfade\nstart-color=#ff0000\nend-color=#ff0000\neffect fxrender");
                Gpu.Frame(timeline, 0.5);
                new Debug(Gpu.Manager, Gpu.Content).Draw();
                var frame = new Color[Gpu.Width * Gpu.Height];
                Gpu.Manager.GraphicsDevice.GetBackBufferData(frame);
                // The overlay halves the red at (2,2), from 255 to 128, and draws something bright
                // green somewhere on screen.
                Gpu.Near(new Color(128, 0, 0), frame.At(2, 2));
                Assert.Contains(frame, c => c.G > 200);
                // Debug.Enabled is static, so it is turned off here to keep the overlay out of
                // later tests on the same device.
                Debug.Enabled = false;
            });
        }
    }
}

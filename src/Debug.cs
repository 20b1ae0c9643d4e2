/*
 * Keeps a rolling buffer of recent log messages and draws them as a text panel over the top-left
 * of the screen, together with timing readouts and the current scene name. Messages come in
 * through the static Out method, which also passes them to Log. The instance Draw method reads the
 * same static buffer each frame. Draw does nothing unless the static Enabled flag is set. The
 * constructor must run before Draw because it loads the font and builds the backdrop texture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover
{
    /// <summary>
    /// Debug class for development purposes. Prints out list of active effects, scenes, and other
    /// useful information about the demo.
    /// </summary>
    public class Debug
    {

        //Displays debug effects
        private const int dbgSize = 15;
        private SpriteFont m_dbgFont;
        private SpriteBatch m_dbgBatch;
        /// <summary>
        /// A 1x1 white texture that is stretched and tinted to draw the half-transparent black
        /// backdrop.
        /// </summary>
        private Texture2D box;
        public static string CurrentScene { get; set; }
        public static string CurrentEvent { get; set; }
        public static long SceneTime { get; set; }
        public static bool Verbose { get; set; }
        public static bool Enabled { get; set; }
        /// <summary>
        /// Set when the instance is created; Draw reports the wall-clock time since then as
        /// Elapsed.
        /// </summary>
        private DateTime epoch = DateTime.Now;

        public Debug(GraphicsDeviceManager graphics, ContentManager content)
        {
            m_dbgBatch = new SpriteBatch(graphics.GraphicsDevice);
            m_dbgFont = content.Load<SpriteFont>("debug");
            CurrentEvent = "";
            CurrentScene = "";

            box = new Texture2D(graphics.GraphicsDevice, 1, 1);
            box.SetData<Color>(new Color[1] { Color.White });
        }
        public void Draw()
        {
            if (Enabled == true)
            {
                Color debugColor = Color.White;
                string[] arr = dbgText.ToArray();
                string dbgString = "";
                for (int i = 0; i < arr.Length; i++)
                {
                    dbgString = dbgString + arr[i] + "\n";
                }
                // Only the minutes, seconds and milliseconds parts are shown, without padding, so
                // hours are dropped; for example, 1 min 5 s 30 ms prints as 1:5:30.
                TimeSpan elapsed = DateTime.Now.Subtract(epoch);
                string strOut = "**GROVER-DEBUG**\n"
                    + "DemoTime: " + (PseudoGameTime.Time / TimeLine.TimelineMultiplier).ToString() + "\n"
                    + "SceneTime: " + ((PseudoGameTime.Time / TimeLine.TimelineMultiplier) - (SceneTime / TimeLine.TimelineMultiplier)).ToString() + "\n"
                    + "Elapsed: " + elapsed.Minutes + ":" + elapsed.Seconds + ":" + elapsed.Milliseconds
                    + "\n------------------------\nScenes: " + CurrentScene + "\n------------------------\n" + dbgString;
                // The measured text size sets the backdrop size with 10 pixels of padding, so text
                // drawn at (5,5) sits 5 pixels inside each edge.
                Vector2 size = m_dbgFont.MeasureString(strOut);

                //Black Out the Background
                m_dbgBatch.Begin();
                m_dbgBatch.Draw(box, new Rectangle(0, 0, (int)size.X + 10, (int)size.Y + 10)
                , new Color(0f, 0f, 0f, 0.5f));
                m_dbgBatch.DrawString(m_dbgFont, strOut, new Vector2(5, 5), debugColor);
                m_dbgBatch.End();
            }
        }
        public static void Out(string message)
        {
            // Null, empty and whitespace-only messages are neither logged nor buffered.
            if (!string.IsNullOrWhiteSpace(message))
            {
                Log.Out(message);
                dbgText.Add(message);
                // Trims from the front, so the buffer keeps the newest 15 messages; a 16th message
                // evicts the oldest.
                if (dbgText.Count > dbgSize)
                {
                    dbgText.RemoveAt(0);
                }
            }
        }
        /// <summary>
        /// Static, so Out works without an instance and every Debug instance draws the same buffer.
        /// </summary>
        static List<string> dbgText = new List<string>();
    }
}

/*
 * Runs a script-driven demo in the game loop. The constructor loads the "timeline" text asset into
 * a GScript. Initialize applies the script's title, screen size and fullscreen flag, or exits if
 * no script was loaded. LoadContent builds the TimeLine and loads its effects. Each Update reads
 * the keyboard to quit, rewind or pause the PseudoGameTime clock, then advances the timeline and
 * exits once its Update returns false. Any failure goes through HandleException, which sets m_stop
 * so later frames skip the timeline.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Seldatec.Grover.GroverScript;

namespace Seldatec.Grover
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class DemoMain : Game
	{
		/// <summary>
		/// Folder passed to the constructor; the content root is its "Content" subfolder.
		/// </summary>
		string baseDir = "";

		Debug debug;

		/// <summary>
		/// Main constructor
		/// </summary>
		public DemoMain(string folder)
		{
			graphics = new GraphicsDeviceManager(this);
			baseDir = folder;
			Content.RootDirectory = System.IO.Path.Combine(baseDir, "Content");

			try
			{
				// If loading or parsing throws, script stays null and Initialize exits instead of
				// configuring the window.
				script = new GScript(Content.Load<string>("timeline"));
			}
			catch (System.Exception ex)
			{
				HandleException(ex);
			}
		}

		GScript script;
		GraphicsDeviceManager graphics;
		TimeLine timeline;

		protected override void Initialize()
		{
			// In XNA the base call runs LoadContent, so the timeline is built before the back
			// buffer settings below are applied; it takes its size straight from the script.
			base.Initialize();

			if(script != null)
			{
				Log.Out(script.ToString());
				Log.Out(">>:");

				
				this.Window.Title = script.ScreenTitle;
				graphics.PreferredBackBufferWidth = script.ScreenWidth;
				graphics.PreferredBackBufferHeight = script.ScreenHeight;
				graphics.SynchronizeWithVerticalRetrace = true;
				graphics.IsFullScreen = script.Fullscreen;
				graphics.ApplyChanges();
			}
			else
			{
				this.Exit();
			}
		}

		/// <summary>
		/// Set only by HandleException; once true, timeline loading, updating and drawing are
		/// skipped.
		/// </summary>
		bool m_stop = false;

		protected override void LoadContent()
		{
			try
			{
				timeline = new TimeLine(new GGraphics(graphics, script.ScreenWidth, script.ScreenHeight), Content, script);
			}
			catch (System.Exception ex)
			{
				HandleException(ex);
				return;
			}

			debug = new Debug(graphics, Content);

			if (!m_stop)
			{
				try
				{
					timeline.LoadTimelineEffects();
				}
				catch (System.Exception ex)
				{
					HandleException(ex);
					return;
				}
			}

			// Keeps the time spent loading effects from counting as one long first frame.
			ResetElapsedTime();
		}

		protected override void UnloadContent()
		{
			if(timeline != null)
			{
				timeline.Dispose();
			}
		}

		protected override void Update(GameTime gameTime)
		{
			KeyboardState state = Keyboard.GetState();

			if (state.IsKeyDown(Keys.Escape))
			{
				this.Exit();
			}

			//reset
			// Tab rewinds the pseudo clock to zero and replays the timeline from the start.
			if (state.IsKeyDown(Keys.Tab))
			{
				ResetElapsedTime();
				timeline.Reset();
				PseudoGameTime.Change(0);
				PseudoGameTime.Update(gameTime);
			}

			//pause
			if(!state.IsKeyDown(Keys.Space))
			{
				// The pseudo clock advances only while Space is up, so holding Space freezes
				// timeline time while frames keep running.
				PseudoGameTime.Update(gameTime);
			}

			try
			{
				// A false result from the timeline ends the program.
				if (!m_stop && !timeline.Update())
				{
					this.Exit();
				}
			}
			catch (System.Exception ex)
			{
				HandleException(ex);
				return;
			}

			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			try
			{
				if(!m_stop) timeline.Draw();
			}
			catch (System.Exception ex)
			{
				HandleException(ex);
				return;
			}

			// The debug overlay still draws after m_stop is set, but not in a frame where timeline
			// drawing threw, because of the return above.
			debug.Draw();

			base.Draw(gameTime);
		}

		private void HandleException(System.Exception ex)
		{
			// The flag is set before the blocking message box, so frames that run meanwhile leave
			// the timeline alone; then exit is requested.
			m_stop = true;
			System.Windows.Forms.MessageBox.Show(ex.ToString(),
				"Grover FAIL!",
				System.Windows.Forms.MessageBoxButtons.OK,
				System.Windows.Forms.MessageBoxIcon.Hand,
				System.Windows.Forms.MessageBoxDefaultButton.Button1,
				System.Windows.Forms.MessageBoxOptions.ServiceNotification);
			this.Exit();
		}
	}
}

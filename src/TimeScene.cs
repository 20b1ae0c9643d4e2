/*
 * Holds an ordered list of effects and their own sprite table, and drives them against
 * PseudoGameTime. Each Update walks the effects in list order, starting those whose time has come,
 * updating running ones and finishing those past their end. Draw renders started effects and the
 * sprites into the current render target, then unbinds it and runs each started effect's
 * PostProcess. ResetScene clears the flags and reruns Setup so the effects play again.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Seldatec.Grover.Sprites;

namespace Seldatec.Grover
{
	public class TimeScene : System.IDisposable
	{
		List<EffectBase> m_events = new List<EffectBase>();

		public List<EffectBase> Events
		{
			get { return m_events; }
		}

		SpriteTable m_sprites = new SpriteTable();
		public Sprites.SpriteTable Sprites
		{
			get { return m_sprites; }
		}

		public GGraphics Graphics
		{
			get;
			set;
		}

		public long StartTime
		{
			get;
			set;
		}

		public long EndTime
		{
			get;
			set;
		}

		public string ID
		{
			get;
			set;
		}

		public int GotoScenePtr
		{
			get;
			set;
		}

		public string DebugMessage
		{
			get;
			set;
		}

		public TimeScene()
		{

		}

		public bool IsActive()
		{
			// Both bounds are inclusive.
			if (PseudoGameTime.Time >= this.StartTime &&
				PseudoGameTime.Time <= this.EndTime)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public void ResetScene()
		{
			foreach (EffectBase be in this.Events)
			{
				be.Started = false;
				be.Finished = false;
				// Setup runs again, so effects reread their parameters and rebuild shared sprites.
				be.Setup();
			}
		}

		public void Update()
		{
			int t = this.Events.Count;
			for (int i = 0; i < t; i++)
			{
				EffectBase e = this.Events[i];

				// A fresh clock per effect per call, built from that effect's own start and end.
				EffectClock ec = new EffectClock(e.StartTime, e.EndTime);

				// The Finished check keeps an effect from starting a second time before
				// ResetScene.
				if (e.StartTime <= PseudoGameTime.Time && !e.Started && !e.Finished)
				{
					e.Start(ec);
					e.Started = true;

					//do event debug here
					if (Debug.Enabled)
					{
						Debug.Out((e.GSParams.HasParameter("id") ? e.GSParams.GetValue("id") : "SCN") + ": >>" + e.GSParams.Name
							+ ((e.GSParams.RuntimeDebugComment != "") ? " :" + e.GSParams.RuntimeDebugComment : ""));
					}

					if (Debug.Verbose)
					{
						Debug.Out(e.GSParams.ToString());
					}
				}

				if (e.StartTime <= PseudoGameTime.Time && e.Started && !e.Finished)
				{
					e.Update(ec);
				}

				// An effect first seen after its end time starts, updates and finishes in this
				// same call.
				if (e.EndTime <= PseudoGameTime.Time && !e.Finished && e.Started)
				{
					e.Finish();
					e.Finished = true;

					//event debug
					if (Debug.Enabled)
					{
						Debug.Out((e.GSParams.HasParameter("id") ? e.GSParams.GetValue("id") : "SCN") + ": <<" + e.GSParams.Name 
							+ ((e.GSParams.RuntimeDebugComment != "") ? " :" + e.GSParams.RuntimeDebugComment : ""));
					}
						
				}
			}
		}

		public void Draw()
		{
			// Effect drawing and sprites go into the current render target. It is unbound before
			// PostProcess, which reads it back.
			this.Graphics.GraphicsDevice.SetRenderTarget(this.Graphics.GetCurrentRenderTarget());

			SpriteBatch sb = new SpriteBatch(Graphics.GraphicsDevice);
			sb.Begin();
			int t = Events.Count;
			for (int i = 0; i < t; i++)
			{
				EffectBase e = this.Events[i];
				// Started stays true after finishing, so finished effects keep drawing and
				// post-processing until ResetScene.
				if (e.Started)
				{
					e.Draw(new EffectClock(e.StartTime, e.EndTime));
				}
			}
			//draw sprites
			Sprites.Render(sb);
			sb.End();
			sb.Dispose();

			this.Graphics.GraphicsDevice.SetRenderTarget(null);

			for (int i = 0; i < t; i++)
			{
				EffectBase e = this.Events[i];
				if (e.Started)
				{
					e.PostProcess(new EffectClock(e.StartTime, e.EndTime));
				}
			}
		}

		public void Dispose()
		{
			foreach (EffectBase e in this.m_events)
			{
				if (e != null)
				{
					e.Dispose();
				}
			}
		}
	}
}

/*
 * The "sprite" effect creates or reconfigures an entry in the shared sprite table during Setup.
 * Start shows the sprite and Finish hides it. Setup reuses a sprite already stored under the same
 * id when it can. Because of that, rerunning Setup, as TimeScene.ResetScene does, updates texture,
 * position and tint without adding a second entry.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Seldatec.Grover.Sprites;

namespace Seldatec.Grover.Effects
{
	public class fxSprite : EffectBase
	{
		public override string Name
		{
			get { return "sprite"; }
		}

		string id;
		SpriteBase s;
		bool startCentered;

		public override void Setup()
		{
			int blurDetail = 0;
			int blurTrail = 0;
			bool spriteBlur = false;
			Color tint = Color.White;

			if (GSParams.HasParameter("color"))
			{
				tint = GSParams.GetValueAsColor("color");
			}

			this.id = GSParams.GetValue("id");

			Vector2 pos;
			// The centred position needs the viewport size, so it is resolved in Start; pos is
			// only a placeholder here.
			if (GSParams.GetValueAsCentre("pos"))
			{
				startCentered = true;
				pos = new Vector2(0, 0);
			}
			else
			{
				pos = GSParams.GetValueAsVector2("pos");
			}
			

			if (GSParams.HasParameter("blur-frames"))
			{
				blurDetail = GSParams.GetValueAsInt("blur-frames");
			}

			if (GSParams.HasParameter("blur-delay"))
			{
				blurTrail = GSParams.GetValueAsInt("blur-delay");
			}

			if (GSParams.HasParameter("blur"))
			{
				spriteBlur = GSParams.GetValueAsBoolean("blur");
			}

			bool update = false;
			if (this.Sprites.Contains(this.id))
			{
				s = Sprites[this.id];
				update = true;
			}
			
			if (GSParams.HasParameter("filename"))
			{
				// Hyphens in the filename become underscores to form the asset name.
				Texture2D t = Content.Load<Texture2D>(GSParams.GetValue("filename").Replace('-', '_'));
				// Motion blur is used only when blur is true and blur-frames is above zero;
				// otherwise a plain ImageSprite is used.
				if (blurDetail > 0 && spriteBlur != false)
				{
					if (update && this.s is MotionblurImageSprite)
					{
						this.s.Location = pos;
						((MotionblurImageSprite)this.s).Texture = t;
					}
					else
					{
						// A plain sprite under this id can't take motion blur, so it is replaced.
						if (update) Sprites.Remove(this.id);
						update = false;
						this.s = new MotionblurImageSprite(t, pos);
					}
					((MotionblurImageSprite)this.s).MotionBlurDetail = blurDetail;
					((MotionblurImageSprite)this.s).MotionBlurTrail = blurTrail;
				}
				else
				{
					// The existing sprite stays in the table; only its texture and position
					// change.
					if (update)
					{
						((ImageSprite)this.s).Texture = t;
						this.s.Location = pos;
					}
					else
					{
						this.s = new ImageSprite(t, pos);
					}
				}
			}


			// Without a filename, only the tint of the sprite already under this id changes.
			s.Tint = tint;
			// Only newly created sprites are added; reused ones are already in the table.
			if (!update) Sprites.Add(this.id, this.s);
		}

		public override void Start(EffectClock clock)
		{
			SpriteBase s = Sprites[this.id];
			if (this.startCentered)
			{
				s.Location = new Vector2(Graphics.GraphicsDevice.Viewport.Width / 2, Graphics.GraphicsDevice.Viewport.Height / 2);
			}

			s.Visible = true;
		}

		public override void Restart(EffectClock clock)
		{

		}

		public override void Update(EffectClock clock)
		{
		}

		public override void Draw(EffectClock clock)
		{

		}

		public override void PostProcess(EffectClock clock)
		{
		}

		public override void Finish()
		{
			// Hides the sprite but leaves it in the table for later effects to reuse.
			Sprites[this.id].Visible = false;
		}

		public override void Dispose()
		{
		}
	}
}

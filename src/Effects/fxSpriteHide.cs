/*
 * "shide" hides the sprite named by id when the effect starts, and moves it to pos if one was
 * given. Restart repeats Start. Nothing happens while it runs or at Finish, so the sprite stays
 * hidden until another effect shows it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Seldatec.Grover.Sprites;

namespace Seldatec.Grover.Effects
{
	public class fxSpriteHide : EffectBase
	{
		public override string Name
		{
			get { return "shide"; }
		}

		string sid;
		Vector2 pos;
		bool relocate;

		public override void Setup()
		{
			sid = this.GSParams.GetValue("id");
			if (GSParams.HasParameter("pos"))
			{
				// relocate stays false when pos is absent, so the sprite keeps its location.
				relocate = true;
				pos = GSParams.GetValueAsVector2("pos");
			}
		}

		public override void Start(EffectClock clock)
		{
			SpriteBase s = this.Sprites[sid];
			s.Visible = false;
			if (relocate)
			{
				s.Location = pos;
			}
		}

		public override void Restart(EffectClock clock)
		{
			Start(clock);
		}

		public override void Update(EffectClock clock)
		{

		}

		public override void Draw(EffectClock clock)
		{

		}

		public override void Finish()
		{

		}

		public override void Dispose()
		{

		}

		public override void PostProcess(EffectClock clock)
		{
		}
	}
}

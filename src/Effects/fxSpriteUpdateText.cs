/*
 * "updatetext" sets new text on an existing TextSprite when started. It then recentres the
 * sprite's origin on the measured text, so the text stays centred on its location whatever its
 * length. Restart repeats this.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Seldatec.Grover.Sprites;

namespace Seldatec.Grover.Effects
{
	internal class fxSpriteUpdateText : EffectBase
	{
		public override string Name
		{
			get { return "updatetext"; }
		}

		string id;

		string text;

		public override void Setup()
		{
			text = GSParams.GetValue("text");
			id = GSParams.GetValue("id");
		}

		public override void Start(EffectClock clock)
		{
			((TextSprite)this.Sprites[id]).Text = text;
			Vector2 w = ((TextSprite)this.Sprites[id]).Font.MeasureString(text);
			// Text measuring 120 by 30 gives origin (60, 15).
			Sprites[id].Origin = new Vector2(w.X / 2.0f, w.Y / 2.0f);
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

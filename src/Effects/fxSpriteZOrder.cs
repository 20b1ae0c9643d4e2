/*
 * Changes the drawing order of a named sprite in the shared table once, when the effect starts or
 * restarts. Setup reads two optional flags that are both off by default, and Update and Draw do
 * nothing, so the new order holds until something else changes it.
 */
using Seldatec.Grover.Sprites;

namespace Seldatec.Grover.Effects
{
    public class fxSpriteZOrder : EffectBase
    {
        private string id;

        private bool front = false;
        private bool back = false;

        public override string Name { get { return "sz"; } }

        public override void Setup()
        {
            id = GSParams.GetValue("id");

            if (GSParams.HasParameter("to-front") == true)
            {
                front = GSParams.GetValueAsBoolean("to-front");
            }

            if (GSParams.HasParameter("to-back") == true)
            {
                back = GSParams.GetValueAsBoolean("to-back");
            }
        }

        public override void Start(EffectClock clock)
        {
            if (front == true)
            {
                this.Sprites.BringToFront(id);
            }

            // Runs after the to-front move, so a sprite with both flags set ends up at the back.
            if (back == true)
            {
                this.Sprites.SendToBack(id);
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

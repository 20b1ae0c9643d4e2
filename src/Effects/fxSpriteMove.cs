/*
 * Moves a named sprite in the shared table from a start position to an end position over the
 * effect's lifetime, in a straight line or with eased motion. Setup decides each end from the
 * script: a fixed point, the screen centre, or, for the start, wherever the sprite already is.
 * Centre and existing positions are only resolved in Start, since they need the viewport and the
 * sprite's location at that moment; Update then places the sprite by the clock's completion ratio.
 */
using Microsoft.Xna.Framework;
using Seldatec.Grover.GroverScript;
using Seldatec.Grover.Sprites;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Effects
{
    public class fxSpriteMove : EffectBase
    {
        private string id;

        private Vector2 startPos;
        private Vector2 endPos;

        private bool startCentered;
        private bool endCentered;

        private bool smoothStep;
        private bool startFromExisting;

        public override string Name { get { return "smove"; } }

        public override void Setup()
        {
            id = GSParams.GetValue("id");

            // A single "pos" parameter pins the sprite: start and end are equal, smoothing is off,
            // and the early return ignores start-pos, end-pos and smooth.
            if (GSParams.HasParameter("pos") == true)
            {
                smoothStep = false;

                if (GSParams.GetValueAsCentre("pos") == true)
                {
                    startCentered = true;
                    endCentered = true;

                    // Zero placeholders; Start replaces them with the viewport centre.
                    startPos = new Vector2(0, 0);
                    endPos = new Vector2(0, 0);
                }
                else
                {
                    startPos = GSParams.GetValueAsVector2("pos");
                    endPos = startPos;
                }
                return;
            }

            if (GSParams.HasParameter("start-pos") == true)
            {
                if (GSParams.GetValueAsCentre("start-pos") == true)
                {
                    startCentered = true;
                    startPos = new Vector2(0, 0);
                }
                else
                {
                    startPos = GSParams.GetValueAsVector2("start-pos");
                }
                startFromExisting = false;
            }
            else
            {
                // Without start-pos the move begins from the sprite's location at the moment Start
                // runs.
                startFromExisting = true;
            }

            if (GSParams.GetValueAsCentre("end-pos") == true)
            {
                endCentered = true;
                endPos = new Vector2(0, 0);
            }
            else
            {
                endPos = GSParams.GetValueAsVector2("end-pos");
            }

            if (GSParams.HasParameter("smooth") == true)
            {
                smoothStep = GSParams.GetValueAsBoolean("smooth");
            }
            else
            {
                smoothStep = false;
            }
        }

        public override void Start(EffectClock clock)
        {
            if ((startCentered == true) || (endCentered == true))
            {
                #region Center sprite
                Viewport vp = Graphics.GraphicsDevice.Viewport;
                // Integer division: a 1366 by 768 viewport gives (683, 384), and an odd width such
                // as 1281 rounds down to 640.
                var centerPos = new Vector2(vp.Width / 2, vp.Height / 2);

                if (startCentered == true) startPos = centerPos;
                if (endCentered == true) endPos = centerPos;
                #endregion
            }

            // Runs after centring, so when set it overrides any start position chosen above.
            if (startFromExisting == true)
            {
                var sprite = this.Sprites[id];
                startPos = sprite.Location;
            }
        }

        public override void Restart(EffectClock clock)
        {
            // Re-reads the centre and the sprite's current location, so a restarted move can begin
            // from a different point than the first run.
            Start(clock);
        }

        public override void Update(EffectClock clock)
        {
            var sprite = this.Sprites[id];

            // From (0, 0) to (100, 40) at ratio 0.25, Lerp gives (25, 10), while SmoothStep eases
            // in and out and gives about (15.6, 6.25).
            if (smoothStep == true)
            {
                sprite.Location = Vector2.SmoothStep(startPos, endPos, clock.RatioComplete);
            }
            else
            {
                sprite.Location = Vector2.Lerp(startPos, endPos, clock.RatioComplete);
            }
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

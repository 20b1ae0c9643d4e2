/*
 * Adds an offset to a named sprite's location on each Update, the offset being a blend between a
 * start and an end offset from the script. Without a steps parameter the blend follows the clock's
 * completion ratio on every call; with steps it moves in fixed increments, one per delay interval,
 * looping or bouncing back and forth. Because the offset is added to the sprite's current location
 * rather than replacing it, the motion accumulates across calls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Seldatec.Grover.GroverScript;
using Seldatec.Grover.Sprites;

namespace Seldatec.Grover.Effects
{
    public class fxSpriteSwing : EffectBase
    {
        private string id;

        private Vector2 startPos;
        private Vector2 endPos;
        private bool smoothStep;

        private long delay;
        private bool pingpong;

        private bool direction; //true - we are heading towards end pos (ping to pong)
        private int steps; //how many moves to get to end with ping.. 
        private int currentStep; //current step we are on
        private long nextTick; //time that we should skip to next step

        public override string Name { get { return "sswing"; } }

        public override void Setup()
        {
            id = GSParams.GetValue("id");
            startPos = GSParams.GetValueAsVector2("start-off");
            endPos = GSParams.GetValueAsVector2("end-off");

            if (GSParams.HasParameter("smooth") == true)
            {
                smoothStep = GSParams.GetValueAsBoolean("smooth");
            }
            else
            {
                smoothStep = false;
            }

            if (GSParams.HasParameter("steps") == true)
            {
                steps = GSParams.GetValueAsInt("steps");
            }
            else
            {
                // -1 selects the continuous mode in Update.
                steps = -1;
            }


            if (GSParams.HasParameter("delay") == true)
            {
                // A delay of 2 gives 2 * 1000000 / 2 = 1000000 clock units per step.
                delay = GSParams.GetValueAsLong("delay") * TimeLine.TimelineMultiplier / 2;
            }
            else
            {
                // Reads StartTime and EndTime, so they must be set before Setup; a span of 6000000
                // units over 4 steps gives 1500000 per step. Continuous mode never uses this
                // value, and steps of 0 throws here.
                delay = (EndTime - StartTime) / (steps);
            }


            if (GSParams.HasParameter("ping-pong") == true)
            {
                pingpong = GSParams.GetValueAsBoolean("ping-pong");
            }
            else
            {
                pingpong = false;
            }
        }

        public override void Start(EffectClock clock)
        {
            direction = true;
            currentStep = 0;
            // The first step comes one delay after the start, not at once.
            nextTick = delay;
        }

        public override void Restart(EffectClock clock)
        {
            direction = true;
            currentStep = 0;
            nextTick = delay;
        }

        public override void Update(EffectClock clock)
        {
            var sprite = this.Sprites[id];

            // Stays zero on stepped-mode calls where no step is due, so the sprite does not move
            // on those calls.
            Vector2 incrementPos = new Vector2(0, 0);

            if (steps == -1)
            {
                if (smoothStep == true)
                {
                    // From start-off (0, 0) to end-off (2, 0) at ratio 0.5, this call alone adds
                    // (1, 0); over many calls the sprite moves by the sum of these offsets.
                    incrementPos = Vector2.SmoothStep(startPos, endPos, clock.RatioComplete);
                }
                else
                {
                    incrementPos = Vector2.Lerp(startPos, endPos, clock.RatioComplete);
                }
            }
            else
            {
                if (clock.TimeElapsed > nextTick)
                {
                    if (direction == true)
                    {
                        currentStep++;
                    }
                    else
                    {
                        currentStep--;
                    }

                    // With ping-pong, the step reaches steps (ratio 1) and then counts back down.
                    // Without it, the step reaches steps and wraps to 0 on the next tick.
                    if (currentStep >= steps)
                    {
                        if (pingpong == true)
                        {
                            direction = false;
                        }
                        else if (currentStep > steps)
                        {
                            currentStep = 0;
                            direction = true;
                        }
                    }
                    else if (currentStep < 0)
                    {
                        direction = true;
                        currentStep = 0;
                    }

                    nextTick = nextTick + delay;

                    if (smoothStep == true)
                    {
                        // With 4 steps and no ping-pong the ratios run 0.25, 0.5, 0.75, 1, 0,
                        // 0.25; with ping-pong they rise to 1, fall through 0.75, 0.5, 0.25 to 0,
                        // show 0 again, then rise.
                        incrementPos = Vector2.SmoothStep(startPos, endPos, (float)currentStep / steps);
                    }
                    else
                    {
                        incrementPos = Vector2.Lerp(startPos, endPos, (float)currentStep / steps);
                    }
                }
            }

            // Nothing restores the sprite's original position when the effect ends.
            sprite.Location = new Vector2(sprite.Location.X + incrementPos.X, sprite.Location.Y + incrementPos.Y);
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

/*
 * Steps a named sprite through a list of points from the script, one point per delay interval,
 * looping back to the start or bouncing back and forth. Start resets the index, direction and next
 * step time, and Update advances at most one point per call once elapsed time passes the next step
 * time.
 */
using Microsoft.Xna.Framework;
using Seldatec.Grover.GroverScript;
using Seldatec.Grover.Sprites;

namespace Seldatec.Grover.Effects
{
    public class fxSpritePlot : EffectBase
    {
        private string id;
        private Vector2[] points;

        /// <summary>
        /// Raw clock units; the default of 1 is not scaled by TimelineMultiplier.
        /// </summary>
        private long delay = 1;
        private bool pingpong;

        private bool direction = true; //true - we are heading towards the end of the array
        private int index = 0;
        private long nextTick = 0;

        public override string Name { get { return "splot"; } }

        public override void Setup()
        {
            id = GSParams.GetValue("id");
            points = GSParams.GetDatasetAsVector2("points");

            if (GSParams.HasParameter("delay") == true)
            {
                // A delay of 4 gives 4 * 1000000 / 2 = 2000000 clock units between points.
                delay = GSParams.GetValueAsLong("delay") * TimeLine.TimelineMultiplier / 2;
            }
            else
            {
                delay = 1;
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
            index = 0;
            direction = true;
            nextTick = 0;
        }

        public override void Restart(EffectClock clock)
        {
            Start(clock);
        }

        public override void Update(EffectClock clock)
        {
            var sprite = this.Sprites[id];

            // nextTick grows by delay from its own last value, not from the current time, so after
            // a long frame the steps catch up one per Update.
            if (clock.TimeElapsed > nextTick)
            {
                if (direction == true)
                {
                    index++;
                }
                else
                {
                    index--;
                }

                // The last point counts as the end. With ping-pong it is shown and the direction
                // reverses. Without ping-pong it is shown and the index wraps to 0 on the next
                // step.
                if (index >= points.Length - 1)
                {
                    // With three points the shown order is 1, 2, 0, 1, 2 without ping-pong and 1,
                    // 2, 1, 0, 0, 1 with it, so point 0 is never the first one shown; a single
                    // point always shows index 0.
                    if (pingpong == true)
                    {
                        direction = false;
                        index = points.Length - 1;
                    }
                    else if (index > points.Length - 1)
                    {
                        index = 0;
                        direction = true;
                    }
                }
                else if (index < 0)
                {
                    direction = true;
                    index = 0;
                }

                nextTick = nextTick + delay;
                // An empty points list makes this index throw.
                sprite.Location = points[index];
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

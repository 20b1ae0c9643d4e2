using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Seldatec.Grover.Sprites;


namespace Seldatec.Grover.Effects
{
    /// <summary>
    /// This effect will zoom the attribute iamge by scaling. This can also be 'stepped' so it looks like a series of random jumps
    /// <para>gs_effect layer="foreground" time="00:00:01,7" type="szoom",file="**img,letters/p_l.png"</para>
    /// <para>gs_param name="scale" value="scale" optional="true"</para>
    /// <para>gs_param name="start-scale" value="-1.0,-1.0" optional="true"</para>
    /// <para>gs_param name="end-scale" value="1.0,1.0" optional="true"</para>
    /// <para>gs_param name="steps" value="4" optional="true" ... default is no steps = OFF</para>   
    /// <para>gs_param name="ping-pong" value="true|false" optional="true" ... in effect when steps ON</para>   
    /// <para>gs_param name="id" value="spriteid"</para> 
    /// </summary>
    public class fxSpriteZoom : EffectBase
    {
        string id;
        Vector2 startScale;
        Vector2 endScale;
        bool smoothStep = false;

        long delay;
        bool pingpong;
        bool direction;
        int steps;
        int currentStep = 0;
        long nextTick;


        public override string Name
        {
            get { return "szoom"; }
        }

        public override void Setup()
        {
            // Lookup key into Sprites; Update indexes Sprites with it every frame, so the sprite
            // must already be registered by another effect.
            id = GSParams.GetValue("id");

            // A fixed "scale" takes priority: it sets steps to 0 so Update just applies the value
            // and ignores start-scale, end-scale, smooth, steps, delay and ping-pong.
            if (GSParams.HasParameter("scale"))
            {
                steps = 0;
                startScale = GSParams.GetValueAsVector2("scale");
                endScale = startScale;
                pingpong = false;
                smoothStep = false;
            }
            else
            {
                startScale = GSParams.GetValueAsVector2("start-scale");
                endScale = GSParams.GetValueAsVector2("end-scale");

                if (GSParams.HasParameter("smooth"))
                {
                    smoothStep = GSParams.GetValueAsBoolean("smooth");

                }
                else
                {
                    smoothStep = false;
                }

                if (GSParams.HasParameter("steps"))
                {
                    steps = GSParams.GetValueAsInt("steps");

                }
                else
                {
                    // -1 means no stepping: Update then interpolates continuously over the
                    // effect's RatioComplete.
                    steps = -1;
                }

                if (GSParams.HasParameter("delay"))
                {
                    // Script delay is multiplied by 500000 to put it in the same units as
                    // clock.TimeElapsed.
                    delay = GSParams.GetValueAsLong("delay") * 500000;
                }
                else
                {
                    // Without "delay" the effect span is split evenly by steps. With no "steps"
                    // this divides by -1 and gives a negative delay, but the continuous branch
                    // never reads it; steps=0 jumps to the end scale and needs no delay.
                    delay = (steps == 0) ? 0 : (EndTime - StartTime) / steps;
                }

                if (GSParams.HasParameter("ping-pong"))
                {
                    pingpong = GSParams.GetValueAsBoolean("ping-pong");

                }
                else
                {
                    pingpong = false;
                }
            }
        }

        public override void Start(EffectClock clock)
        {
            // Start and Restart reset the same state so a replay begins from step 0, moving
            // forward, with the first jump one delay in.
            direction = true;
            currentStep = 0;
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

            SpriteBase s = Sprites[id];

            if (steps == 0)
            {
                s.Scale = endScale;
                return;
            }

            if (steps == -1)
            {
                if (smoothStep)
                {
                    s.Scale = Vector2.SmoothStep(startScale, endScale, clock.RatioComplete);
                }
                else
                {
                    s.Scale = Vector2.Lerp(startScale, endScale, clock.RatioComplete);
                }

            } else {
                // At most one step per frame: if a frame takes longer than delay, nextTick falls
                // behind and the following frames catch up one step at a time.
                if (clock.TimeElapsed > nextTick)
                {
                    if (direction)
                    {
                        currentStep++;
                    }
                    else
                    {
                        currentStep--;
                    }

                    // With ping-pong on, currentStep reaches steps (ratio 1.0) and then counts
                    // down. Without it, currentStep reaches steps and wraps to 0 on the next
                    // tick.
                    if (currentStep >= steps)
                    {
                        if (pingpong)
                        {
                            direction = false;
                        }
                        else if (currentStep > steps)
                        {
                            currentStep = 0;
                            direction = true;
                        }

                    }
                    else
                        if (currentStep < 0)
                        {
                            direction = true;
                            currentStep = 0;
                        }

                    nextTick = nextTick + delay;


                    if (smoothStep)
                    {
                        // Stepped ratio example: steps=4 gives 0, 0.25, 0.5, 0.75, 1.0.
                        s.Scale = Vector2.SmoothStep(startScale, endScale, (float)currentStep / steps);
                    }
                    else
                    {
                        s.Scale = Vector2.Lerp(startScale, endScale, (float)currentStep / steps);
                    }
                }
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

/*
 * Changes a sprite's tint from a start colour to an end colour while the effect runs. With no
 * steps parameter, the tint follows the effect's completion ratio continuously. With steps, it
 * moves one step each time the elapsed time passes the next tick, and ping-pong makes it bounce
 * back and forth. Setup reads the parameters, and Start and Restart reset the step count and the
 * first tick. Update looks the sprite up by id on every call, so the sprite must already be in the
 * shared table.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Seldatec.Grover.Sprites;

namespace Seldatec.Grover.Effects
{
    /// <summary>
    /// Sprite fade effect.
    /// </summary>
    public class fxSpriteFade:EffectBase
    {
        //Config Parameters
        string id;
        Color startColor;
        Color endColor;
        long delay;
        bool pingpong;
        /// <summary>
        /// INTERNAL Direction flag. True for moving from start to end color, false for reverse.
        /// </summary>
        bool direction;
        int steps;

        /// <summary>
        /// Position in the range 0 to steps; the tint is interpolated at currentStep/steps.
        /// </summary>
        int currentStep;

        /// <summary>
        /// INTERNAL next tick value
        /// </summary>
        long nextTick;

        public override string Name
        {
            get { return "sfade"; }
        }

        public override void Setup()
        {
            id = GSParams.GetValue("id");
            startColor = GSParams.GetValueAsColor("start-color");
            endColor = GSParams.GetValueAsColor("end-color");

            if (GSParams.HasParameter("steps"))
            {
                steps = GSParams.GetValueAsInt("steps");
            }
            else
            {
                // -1 marks continuous mode, where Update ignores the delay and step counting.
                steps = -1;
            }

            // Without a delay, the effect's duration is split evenly by steps; for example,
            // 10,000,000 over 20 steps gives 500,000. In continuous mode the result is negative,
            // but that mode never reads it.
            if (GSParams.HasParameter("delay"))
            {
                delay = GSParams.GetValueAsLong("delay") * 500000;
            }
            else
            {
                //Fake a delay attribute based on number of steps and timings
                delay = ((EndTime - StartTime) / steps);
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
    
        public override void Start(EffectClock clock)
        {
            direction = true;
            currentStep = 0;
            // The first step happens once the elapsed time passes one delay.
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
            // Throws if no sprite has this id, because the table indexer reads a dictionary.
            SpriteBase sp = Sprites[id];
            if (steps == -1)
            {
                //Operate as a time divisor
                
                sp.Tint = Color.Lerp(startColor, endColor, clock.RatioComplete);
            }
            else
            {
                // Only one step is taken per Update even if several delays have passed, so a slow
                // frame rate stretches the fade.
                if (clock.TimeElapsed > nextTick)
                {
                    //Operate based on tick ratio                    
                    if (direction) currentStep++; else currentStep--;
                    
                    //Check boundaries                    
                    if (currentStep >= steps)
                    {
                        // With ping-pong, steps 4 runs 1,2,3,4,3,2,1,0,0,1 and so on; dropping
                        // below zero is clamped back to 0, so the start colour is held for two
                        // ticks.
                        if (pingpong)
                        {
                            direction = false;                            
                        }
                        else if (currentStep > steps)
                        {
                            // Without ping-pong the fade shows endColor for one step, then jumps
                            // back to startColor and repeats.
                            currentStep = 0;
                            direction = true;
                        }                        
                    }
                    else if (currentStep < 0)
                    {                        
                        direction = true;
                        currentStep = 0;
                    }

                    //Set next tick
                    nextTick = nextTick + delay;
                    // The float cast gives a ratio from 0 to 1; integer division would give 0
                    // until the last step.
                    sp.Tint = Color.Lerp(startColor, endColor, (float)currentStep / steps);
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

/*
 * "sjitter" moves a sprite among random points offset from where it stood at Start. With no steps
 * parameter, it glides once across the whole clock to a single random point. With steps,
 * currentStep advances whenever elapsed time passes the next tick, and a new target is picked
 * after the counter wraps. Restart puts the sprite back at its original position.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Seldatec.Grover.Sprites;

namespace Seldatec.Grover.Effects
{
	public class fxSpriteJitter : EffectBase
	{
		public override string Name
		{
			get { return "sjitter"; }
		}

		Random r = new Random();

		string id;
		Vector2 originalPos;
		Vector2 lastPos;
		Vector2 nextPos;
		float rangeX;
		float rangeY;
		bool smoothStep;
		long delay;
		int steps;
		int currentStep;
		long nextTick;

		public override void Setup()
		{
			id = GSParams.GetValue("id");
			rangeX = GSParams.GetValueAsFloat("x-range");
			rangeY = GSParams.GetValueAsFloat("y-range");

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
				// -1 selects the interpolated mode in Update.
				steps = -1;
			}

			if (GSParams.HasParameter("delay"))
			{
				// Compared later with clock.TimeElapsed, so the script value is scaled into the
				// clock's units.
				this.delay = GSParams.GetValueAsLong("delay") * 500000;
			}
			else
			{
				// Splits the effect span evenly over the steps; a span of 1,000,000 with 4 steps
				// gives 250,000 per tick.
				this.delay = (this.EndTime - this.StartTime) / this.steps;
			}
		}

		public override void Start(EffectClock clock)
		{
			SpriteBase s = Sprites[id];
			originalPos = s.Location;
			lastPos = s.Location;
			nextPos = GetNextJump();
			currentStep = 0;
			nextTick = this.delay;
		}

		private Vector2 GetNextJump()
		{
			// Offsets are truncated to whole units between 0 and just under the range. For
			// example, rangeX 10 with NextDouble 0.57 gives +5.
			return new Vector2(originalPos.X + (int)(rangeX * r.NextDouble()), originalPos.Y + (int)(rangeY * r.NextDouble()));
		}

		public override void Restart(EffectClock clock)
		{
			SpriteBase s = Sprites[id];
			s.Location = originalPos;
			lastPos = originalPos;
			nextPos = GetNextJump();
			currentStep = 0;
			nextTick = this.delay;
		}

		public override void Update(EffectClock clock)
		{
			SpriteBase s = Sprites[id];
			Vector2 newPos = new Vector2();
			if (steps == -1)
			{
				//interpolated
				if (smoothStep)
				{
					newPos = Vector2.SmoothStep(lastPos, nextPos, clock.RatioComplete);
				}
				else
				{
					newPos = Vector2.Lerp(lastPos, nextPos, clock.RatioComplete);
				}
			}
			else
			{

				//step
				if (clock.TimeElapsed > nextTick)
				{
					// With steps 3, currentStep goes 1, 2, 3, giving fractions 1/3, 2/3 and 1. It
					// then wraps to 0, where the reached target becomes lastPos and a new target
					// is drawn.
					currentStep++;
					if (currentStep > steps) currentStep = 0;
					if (currentStep == 0)
					{
						lastPos = nextPos;
						nextPos = new Vector2(originalPos.X + (int)(rangeX * r.NextDouble()), originalPos.Y + (int)(rangeY * r.NextDouble()));
					}
					// Advances by one delay per Update at most, so a frame spanning several delays
					// catches up one step per frame.
					nextTick += this.delay;
				}

				if (smoothStep)
				{
					newPos = Vector2.SmoothStep(lastPos, nextPos, (float)currentStep / steps);
				}
				else
				{
					newPos = Vector2.Lerp(lastPos, nextPos, (float)currentStep / steps);
				}
			}
			
			s.Location = newPos;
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

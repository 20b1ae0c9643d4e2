/*
 * Defines the common shape of a timed effect: start and end times, progress flags, the script node
 * holding its parameters, and the shared sprite table, content loader and graphics wrapper. The
 * shown effects that take parameters read GSParams in Setup, so it and the shared services must be
 * assigned before Setup runs.
 */
using Microsoft.Xna.Framework.Content;
using Seldatec.Grover.GroverScript;
using Seldatec.Grover.Sprites;

namespace Seldatec.Grover
{
    public abstract class EffectBase
    {
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        public bool Started { get; set; }
        public bool Finished { get; set; }

        public GEffectNode GSParams { get; set; }
        public SpriteTable Sprites { get; set; }
        public ContentManager Content { get; set; }
        public GGraphics Graphics { get; set; }

        public abstract string Name { get; }
        public abstract void Setup();
        public abstract void Start(EffectClock clock);
        public abstract void Restart(EffectClock clock);
        public abstract void Update(EffectClock clock);
        public abstract void Draw(EffectClock clock);
        public abstract void PostProcess(EffectClock clock);
        public abstract void Finish();
        public abstract void Dispose();
    }
}

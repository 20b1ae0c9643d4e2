/*
 * Fades the music along a smooth curve from its volume at start down to zero over the effect's
 * length, then stops playback on Finish.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace Seldatec.Grover.Effects
{
    /// <summary>
    /// Tapers off the music and stops it.
    /// </summary>
    class fxSongEnd:EffectBase
    {
        float maxVol;
        public override string Name
        {
            get { return "songend"; }
        }

        public override void Setup()
        {
        }
        public override void Start(EffectClock clock)
        {
            // Captured at start so the curve scales that level; for example, 0.8 at the halfway
            // point gives 0.4.
            maxVol = MediaPlayer.Volume;
        }
        public override void Restart(EffectClock clock)
        {
            maxVol = MediaPlayer.Volume;
        }
        public override void Update(EffectClock clock)
        {
            MediaPlayer.Volume = MathHelper.SmoothStep(1, 0, clock.RatioComplete) * maxVol;
        }
        public override void Draw(EffectClock clock)
        {
        }
        public override void Finish()
        {
            MediaPlayer.Stop();
        }
        public override void Dispose()
        {
        }
        public override void PostProcess(EffectClock clock)
        {
        }
    }
}

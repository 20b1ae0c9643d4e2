/*
 * Fades the media player volume from its level when the effect starts to the scripted "volume"
 * over the effect's span. Start and Restart capture the current volume as the starting point, and
 * each Update eases between the two with SmoothStep on clock.RatioComplete.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace Seldatec.Grover.Effects
{
    class fxSongVolume : EffectBase
    {
        float startVol = 0.0f;
        float endVol = 0.0f;

        public override string Name
        {
            get { return "songvolume"; }
        }


        public override void Setup()
        {
            endVol = GSParams.GetValueAsFloat("volume");
        }

        public override void Start(EffectClock clock)
        {
            startVol = MediaPlayer.Volume;
        }

        public override void Restart(EffectClock clock)
        {
            startVol = MediaPlayer.Volume;
        }

        public override void Update(EffectClock clock)
        {
            // From 1.0 to 0.0, a ratio of 0.25 gives about 0.84 and a ratio of 0.5 gives 0.5, so
            // the change is slow at both ends.
            MediaPlayer.Volume = MathHelper.SmoothStep(startVol,endVol,clock.RatioComplete);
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

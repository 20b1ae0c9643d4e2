/*
 * Plays a music file through the global media player when the effect starts or restarts. Setup
 * builds the file's absolute address from the working directory and the filename parameter, Finish
 * leaves the song playing, and Dispose releases the loaded song.
 */
using System;
using Microsoft.Xna.Framework.Media;

namespace Seldatec.Grover.Effects
{
    class fxSongStart : EffectBase
    {
        private Song m_song;

        public override string Name { get { return "songstart"; } }

        public override void Setup()
        {
            // For a filename of "theme" the file read is theme.wma in the current working
            // directory; the extension is always appended.
            Uri uri = new Uri(System.IO.Path.Combine(Environment.CurrentDirectory, GSParams.GetValue("filename") + ".wma"));
            m_song = Song.FromUri(GSParams.GetValue("filename"), uri);
        }

        public override void Start(EffectClock clock)
        {
            MediaPlayer.Play(m_song);
        }

        public override void Restart(EffectClock clock)
        {
            MediaPlayer.Play(m_song);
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
            if (m_song != null) m_song.Dispose();
        }

        public override void PostProcess(EffectClock clock)
        {
        }
    }
}

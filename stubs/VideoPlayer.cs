// Stand-in for XNA's VideoPlayer (see Video.cs for why), with only what fxVideoSprite uses. It
// hands the decoding to Debian's ffmpeg, which writes the frames as raw RGBA; GetTexture shows
// the frame for the time played so far. The soundtrack is not played; Volume is only kept.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class VideoPlayer : IDisposable
    {
        private Video m_video;
        private Process m_ffmpeg;
        private Stream m_frames;
        private Stopwatch m_clock = new Stopwatch();
        private byte[] m_frame;
        private int m_frameIndex;
        private Texture2D m_texture;

        public float Volume { get; set; }

        /// <summary>
        /// Playing from Play until the video's length has been played or Stop is called.
        /// </summary>
        public MediaState State
        {
            get { return (m_ffmpeg != null && m_clock.Elapsed < m_video.Duration) ? MediaState.Playing : MediaState.Stopped; }
        }

        /// <summary>
        /// Starts the video from its beginning.
        /// </summary>
        public void Play(Video video)
        {
            Stop();
            m_video = video;
            string rate = video.FramesPerSecond.ToString(CultureInfo.InvariantCulture);
            var decode = new ProcessStartInfo("ffmpeg", new[] { "-v", "error", "-i", video.FileName, "-an", "-r", rate,
                "-s", video.Width + "x" + video.Height, "-f", "rawvideo", "-pix_fmt", "rgba", "-" })
            {
                RedirectStandardOutput = true
            };
            m_ffmpeg = Process.Start(decode);
            m_frames = m_ffmpeg.StandardOutput.BaseStream;
            m_frame = new byte[video.Width * video.Height * 4];
            m_frameIndex = -1;
            if (m_texture == null || m_texture.Width != video.Width || m_texture.Height != video.Height)
            {
                m_texture?.Dispose();
                m_texture = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
            }
            m_clock.Restart();
        }

        /// <summary>
        /// The frame for the time played so far; after the end or Stop, the last frame shown.
        /// </summary>
        public Texture2D GetTexture()
        {
            if (m_ffmpeg == null) return m_texture;

            int wanted = (int)(m_clock.Elapsed.TotalSeconds * m_video.FramesPerSecond);
            bool read = false;
            while (m_frameIndex < wanted && m_frames.ReadAtLeast(m_frame, m_frame.Length, false) == m_frame.Length)
            {
                m_frameIndex++;
                read = true;
            }
            if (read) m_texture.SetData(m_frame);
            return m_texture;
        }

        public void Stop()
        {
            if (m_ffmpeg != null)
            {
                if (!m_ffmpeg.HasExited) m_ffmpeg.Kill();
                m_ffmpeg.Dispose();
                m_ffmpeg = null;
            }
            m_clock.Reset();
        }

        public void Dispose()
        {
            Stop();
            m_texture?.Dispose();
        }
    }
}

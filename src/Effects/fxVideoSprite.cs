/*
 * Plays a video from the content manager and shows its frames through a sprite registered in the
 * shared sprite table. Setup loads the video, reads loop, volume, id, position and size, and
 * creates the sprite or moves an existing one; Start sets the volume, begins playback and makes
 * the sprite visible. Each Draw copies the player's current frame into the sprite, Update replays
 * a looping video once it stops, and Finish stops playback and hides the sprite.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Seldatec.Grover.GroverScript;
using Seldatec.Grover.Sprites;

namespace Seldatec.Grover.Effects
{
    public class fxVideoSprite : EffectBase, IDisposable
    {
        private Video videoSrc;
        private VideoPlayer videoP;
        private float volume = 1.0f;
        private bool loop;
        private string id;

        private bool startCentered;

        private int width;
        private int height;

        public override string Name { get { return "video"; } }

        public override void Setup()
        {
            // Dashes become underscores, so "intro-clip" loads the asset "intro_clip".
            videoSrc = Content.Load<Video>(GSParams.GetValue("filename").Replace("-", "_"));

            // Kept across repeated Setup calls, so one player serves this effect for its whole
            // life.
            if (videoP == null) videoP = new VideoPlayer();

            if (GSParams.HasParameter("loop") == true)
            {
                loop = GSParams.GetValueAsBoolean("loop");
            }

            if (GSParams.HasParameter("volume") == true)
            {
                volume = GSParams.GetValueAsFloat("volume");
            }

            id = GSParams.GetValue("id");

            Vector2 vPos;

            if (GSParams.GetValueAsCentre("pos") == true)
            {
                startCentered = true;
                vPos = new Vector2(0, 0);
            }
            else
            {
                vPos = GSParams.GetValueAsVector2("pos");
            }

            width = GSParams.GetValueAsInt("width");
            height = GSParams.GetValueAsInt("height");

            // An existing entry is reused only for its position, keeping the width and height it
            // was built with, and the cast throws if that entry is not a VideoSprite.
            if (this.Sprites.Contains(id) == false)
            {
                var vsprite = new VideoSprite(width, height, vPos);
                this.Sprites.Add(id, vsprite);
            }
            else
            {
                var vsprite = (VideoSprite)this.Sprites[id];
                vsprite.Location = vPos;
            }
        }

        public override void Start(EffectClock clock)
        {
            videoP.Volume = volume;
            videoP.Play(videoSrc);

            var sprite = this.Sprites[id];
            if (startCentered == true)
            {
                // The centre is resolved here from the viewport, with integer division, replacing
                // the zero placeholder stored by Setup.
                sprite.Location = new Vector2(Graphics.GraphicsDevice.Viewport.Width / 2, Graphics.GraphicsDevice.Viewport.Height / 2);
            }
            sprite.Visible = true;
        }

        /// <summary>
        /// Empty, so a restart neither replays the video nor shows the sprite again.
        /// </summary>
        public override void Restart(EffectClock clock)
        {
        }

        public override void Update(EffectClock clock)
        {
            if ((loop == true) && (videoP.State == MediaState.Stopped))
            {
                videoP.Play(videoSrc);
            }
        }

        public override void Draw(EffectClock clock)
        {
            var sprite = (VideoSprite)this.Sprites[id];

            //update video texture to encoded frame
            sprite.Texture = videoP.GetTexture();
        }

        public override void Finish()
        {
            videoP.Stop();
            var sprite = this.Sprites[id];
            sprite.Visible = false;
        }

        public override void Dispose()
        {
            videoP.Dispose();
        }

        public override void PostProcess(EffectClock clock)
        {
        }
    }
}

/*
 * Wraps the device manager and owns two render targets of the screen size given at construction.
 * One flag picks which target is current; UpdateRenderTarget flips it, so current and alternate
 * always name different targets and swap on each call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover
{
    public class GGraphics
    {
        private GraphicsDeviceManager m_graphics;
        private bool m_targetIndex;

        private RenderTarget2D rta;
        private RenderTarget2D rtb;

        private int w;
        private int h;

        public GGraphics(GraphicsDeviceManager graphics, int width, int height)
        {
            m_graphics = graphics;
            w = width;
            h = height;

            rta = new RenderTarget2D(m_graphics.GraphicsDevice, w, h);
            rtb = new RenderTarget2D(m_graphics.GraphicsDevice, w, h);
        }

        public int Width
        {
            get { return w; }
        }

        public int Height
        {
            get { return h; }
        }

        public void UpdateRenderTarget()
        {
            m_targetIndex = !m_targetIndex;
        }

        public RenderTarget2D GetCurrentRenderTarget()
        {
            // With the flag at its initial false, current is rtb and alternate is rta.
            if (m_targetIndex == false) return rtb;

            return rta;
        }

        public RenderTarget2D GetAlternateRenderTarget()
        {
            if (m_targetIndex == false) return rta;

            return rtb;
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return m_graphics.GraphicsDevice; }
        }

        public void PreDraw()
        {
            // Sets linear filtering with clamped addressing on the first three sampler slots
            // before scenes draw.
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
            GraphicsDevice.SamplerStates[1] = SamplerState.LinearClamp;
            GraphicsDevice.SamplerStates[2] = SamplerState.LinearClamp;
        }
    }
}

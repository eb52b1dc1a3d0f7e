/*
 * Blurs a texture with a separable Gaussian filter on the GPU, using a loaded blur effect and two
 * render targets. ComputeKernel turns a radius and an amount into 2·radius+1 normalised weights,
 * and ComputeOffsets turns a texture size into matching horizontal and vertical texel offsets.
 * Both must run, kernel first, before PerformGaussianBlur. That method draws the source into
 * renderTarget1 with the horizontal offsets, then draws renderTarget1 into renderTarget2 with the
 * vertical offsets, restores the back buffer and returns renderTarget2.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    public class GaussianBlur
    {
        #region Declarations
        private Game game;
        private Effect effect;

        private int radius;
        private float amount;
        private float sigma;
        private float[] kernel;
        private Vector2[] offsetsHoriz;
        private Vector2[] offsetsVert;

        public int Radius
        {
            get { return radius; }
        }
        public float Amount
        {
            get { return amount; }
        }
        public float Sigma
        {
            get { return sigma; }
        }
        public float[] Kernel
        {
            get { return kernel; }
        }
        public Vector2[] TextureOffsetsX
        {
            get { return offsetsHoriz; }
        }
        public Vector2[] TextureOffsetsY
        {
            get { return offsetsVert; }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Leaves the effect null, so PerformGaussianBlur throws InvalidOperationException for an
        /// instance built this way.
        /// </summary>
        public GaussianBlur() { }
        /// <summary>
        /// smaller selects the GaussianBlur8 asset. Each asset is tried under the Effects folder
        /// first, then at the content root if that load throws ContentLoadException.
        /// </summary>
        public GaussianBlur(Game game, bool smaller)
        {
            this.game = game;

            if (!smaller)
            {
                try { effect = game.Content.Load<Effect>("Effects\\GaussianBlur"); }
                catch (ContentLoadException) { effect = game.Content.Load<Effect>("GaussianBlur"); }
            }
            else
            {
                try { effect = game.Content.Load<Effect>("Effects\\GaussianBlur8"); }
                catch (ContentLoadException) { effect = game.Content.Load<Effect>("GaussianBlur8"); }
            }

            // Maps pixel coordinates to clip space with Y pointing down, shifted by half a pixel
            // so texel centres line up with pixel centres.
            Matrix projection = Matrix.CreateOrthographicOffCenter(0, CTMain.graphics.GraphicsDevice.Viewport.Width, CTMain.graphics.GraphicsDevice.Viewport.Height, 0, 0, 1);
            Matrix halfPixelOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
            effect.Parameters["MatrixTransform"].SetValue(halfPixelOffset * projection);
        }
        #endregion
        #region Kernel/Offset Redo
        public void ComputeKernel(int blurRadius, float blurAmount)
        {
            radius = blurRadius;
            amount = blurAmount;

            kernel = null;
            kernel = new float[radius * 2 + 1];
            // Sigma is radius divided by amount, so a larger amount narrows the curve: radius 4
            // and amount 2 give sigma 2.
            sigma = radius / amount;

            float twoSigmaSquare = 2.0f * sigma * sigma;
            float sigmaRoot = (float)Math.Sqrt(twoSigmaSquare * Math.PI);
            float total = 0.0f;
            float distance = 0.0f;
            int index = 0;

            for (int i = -radius; i <= radius; ++i)
            {
                distance = i * i;
                index = i + radius;
                kernel[index] = (float)Math.Exp(-distance / twoSigmaSquare) / sigmaRoot;
                total += kernel[index];
            }

            // Normalising makes the weights sum to 1, which keeps overall brightness: radius 1
            // with sigma 1 gives about 0.274, 0.452 and 0.274.
            for (int i = 0; i < kernel.Length; ++i)
                kernel[i] /= total;
        }
        /// <summary>
        /// Offsets are in texture coordinates, where one texel is 1/size: for a 256-pixel-wide
        /// texture, i = -2 gives -0.0078125. The arrays are sized from radius, so ComputeKernel
        /// must run first.
        /// </summary>
        public void ComputeOffsets(float textureWidth, float textureHeight)
        {
            offsetsHoriz = null;
            offsetsHoriz = new Vector2[radius * 2 + 1];
            offsetsVert = null;
            offsetsVert = new Vector2[radius * 2 + 1];

            int index = 0;
            float xOffset = 1.0f / textureWidth;
            float yOffset = 1.0f / textureHeight;
            for (int i = -radius; i <= radius; ++i)
            {
                index = i + radius;
                offsetsHoriz[index] = new Vector2(i * xOffset, 0.0f);
                offsetsVert[index] = new Vector2(0.0f, i * yOffset);
            }
        }
        #endregion

        public Texture2D PerformGaussianBlur(Texture2D srcTexture, RenderTarget2D renderTarget1, RenderTarget2D renderTarget2, SpriteBatch spriteBatch)
        {
            if (effect == null)
                throw new InvalidOperationException("GaussianBlur.fx effect not loaded.");

            Texture2D outcome = null;
            Rectangle source = new Rectangle(0, 0, srcTexture.Width, srcTexture.Height);
            Rectangle rt1 = new Rectangle(0, 0, renderTarget1.Width, renderTarget1.Height);
            Rectangle rt2 = new Rectangle(0, 0, renderTarget2.Width, renderTarget2.Height);

            effect.CurrentTechnique = effect.Techniques["GaussianBlur"];
            effect.Parameters["weights"].SetValue(kernel);

            // block 1
            game.GraphicsDevice.SetRenderTarget(renderTarget1);

            effect.Parameters["colorMapTexture"].SetValue(srcTexture);
            effect.Parameters["offsets"].SetValue(offsetsHoriz);

            // Recomputed after SetRenderTarget, which sets the viewport to renderTarget1's size;
            // the vertical pass reuses this matrix.
            Matrix projection = Matrix.CreateOrthographicOffCenter(0, CTMain.graphics.GraphicsDevice.Viewport.Width, CTMain.graphics.GraphicsDevice.Viewport.Height, 0, 0, 1);
            Matrix halfPixelOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
            effect.Parameters["MatrixTransform"].SetValue(halfPixelOffset * projection);

            effect.CurrentTechnique.Passes[0].Apply();

            // Opaque blending overwrites the target instead of mixing with its previous contents.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
            spriteBatch.Draw(srcTexture, rt1, Color.White);
            spriteBatch.End();

            // block 2
            game.GraphicsDevice.SetRenderTarget(renderTarget2);

            // renderTarget1 can be sampled as a texture now that another target is bound.
            outcome = (Texture2D)renderTarget1;

            effect.Parameters["colorMapTexture"].SetValue((Texture2D)outcome);
            effect.Parameters["offsets"].SetValue(offsetsVert);

            effect.CurrentTechnique.Passes[0].Apply();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
            spriteBatch.Draw(outcome, rt2, Color.White);
            spriteBatch.End();

            // outcome
            game.GraphicsDevice.SetRenderTarget(null);

            // The result lives in renderTarget2, so callers must use or copy it before that target
            // is drawn into again.
            outcome = (Texture2D)renderTarget2;
            return outcome;
        }
    }
}

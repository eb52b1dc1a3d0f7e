/*
 * Renders the later effect passes of an in-game frame and maintains some related state.
 * DrawCompositeEffects runs a fixed sequence of SpriteBatch passes: zapper electricity, fire heat
 * shimmer, shockwave distortion, per-bubble refraction, bubbles, explosion flashes, HUD targets
 * and powerup slots, and aiming ghosts. Each pass configures its shader before Begin.
 * CreateHeatAlpha renders fire heat into rtFireHeat and publishes it as texTarget_HeatMask, which
 * DrawCompositeEffects binds to texture slot 7; fireTimer is advanced in DrawCompositeEffects and
 * read by both. arrowColor[0] is shared scratch that the target arrows, StoreGhostColorAndScale
 * and the dot ghost each refill from texTargetFillColor before use. The remaining methods place
 * special level backgrounds, draw a blurred selection glow and record better special-mode results.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CuteThingsDyingViolently
{
    public partial class CTIngame : Microsoft.Xna.Framework.DrawableGameComponent
    {
        #region Drawing Composite Effects
        /// <summary>
        /// *** For drawing the final scene with fx as last stage ***
        /// </summary>
        public void DrawCompositeEffects(GameTime gameTime)
        {
            // set texture for final composite shader
            graphicsDevice.Textures[9] = texFinalComposite;
            // Slot 8 receives texture 63 of the current level style, so the texture bound here
            // changes whenever the level style changes.
            graphicsDevice.Textures[8] = CTMain.GetTexture(LevelCurrent.LevelStyle, 63);
            // Slot 7 receives the heat mask that CreateHeatAlpha last rendered into rtFireHeat, so
            // that method has to run earlier in the frame for the mask to be current.
            graphicsDevice.Textures[7] = texTarget_HeatMask;

            // Draw zappage
            CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendStateNonPre, null, null, null, fxZapper);
            // Immediate sort mode makes each Draw go out at once, so the shader parameters set for
            // one zapper affect only that zapper's sprite; a deferred batch would draw every
            // zapper with the last values set.
            foreach (LevelObject lvlObj in LevelCurrent.ListAllObjects)
            {
                // Only enabled zappers are drawn, and the match is on the exact Type value, so
                // subclasses of Zapper are not picked up here.
                if (lvlObj.Type == typeof(Zapper) && lvlObj.Enabled)
                {
                    zapper = (Zapper)lvlObj;
                    fxZapper.Parameters["Position"].SetValue(zapper.Position);
                    // NW and SE give the shader the corners of the zapper child's area, taking X
                    // from the bounding rectangle and Y from the draw rectangle.
                    fxZapper.Parameters["NW"].SetValue(new Vector2(zapper.Child.BoundingRectangle.X, zapper.Child.DrawRectangle.Y));
                    fxZapper.Parameters["SE"].SetValue(new Vector2(zapper.Child.BoundingRectangle.Right, zapper.Child.DrawRectangle.Bottom));
                    fxZapper.Parameters["Direction"].SetValue(zapper.Direction);
                    // The child's current animation source-frame X is passed so the electricity
                    // shader can stay in step with the sprite animation.
                    fxZapper.Parameters["AnimationFrame"].SetValue(zapper.Child.AnimationCurrent.animationFrame.X);
                    fxZapper.CurrentTechnique = fxZapper.Techniques["Electricity"];
                    fxZapper.CurrentTechnique.Passes[0].Apply();

                    // The electricity texture is stretched over the child's draw rectangle, and
                    // the Electricity pass applied just before this call shapes it.
                    CTMain.SpriteBatch.Draw(texElectricity, zapper.Child.DrawRectangle, CTHUD.cWhite);
                }
            }
            // End must close the zapper batch before the heat pass begins, because SpriteBatch
            // does not allow nested Begin calls.
            CTMain.SpriteBatch.End();


            // Draw heat shimmer and flashes
            fxHeat.Parameters["Magnitude"].SetValue(0.1f);
            // Width and Height are read from the current viewport so the shader can convert
            // between pixels and texture coordinates.
            fxHeat.Parameters["Width"].SetValue(CTMain.graphics.GraphicsDevice.Viewport.Width);
            fxHeat.Parameters["Height"].SetValue(CTMain.graphics.GraphicsDevice.Viewport.Height);
            fxHeat.Parameters["UseAlpha"].SetValue(true);
            // The timer is frozen while any message box or the reset-level prompt is showing, so
            // the shimmer pauses along with the game.
            if (!CTHUD.MessageBoxOpen)
            {
                if (CTHUD.CurrentMessageBox == null || !CTHUD.CurrentMessageBox.Visible)
                {
                    if (!msgResetLevel.Visible)
                    {
                        // For example, a frame whose ElapsedGameTime has a 16 ms component with
                        // CTMain.GT equal to 1 adds 16 to fireTimer. Only the millisecond
                        // component of the elapsed time is used.
                        fireTimer += (float)(1f * (gameTime.ElapsedGameTime.Milliseconds * CTMain.GT));
                    }
                }
            }
            // StoreAlpha is false here, while CreateHeatAlpha sets it true when it renders the
            // mask with the same Heat technique.
            fxHeat.Parameters["Timer"].SetValue(fireTimer);
            fxHeat.Parameters["StoreAlpha"].SetValue(false);
            fxHeat.CurrentTechnique = fxHeat.Techniques["Heat"];
            fxHeat.CurrentTechnique.Passes[0].Apply();
            // Opaque blending overwrites the pixels under each heat rectangle with the shader's
            // output instead of blending with them.
            CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendStateOpaque, null, null, null, fxHeat);

            for (int i = FireManager.Fires.Count - 1; i >= 0; i--)
            {
                fire = FireManager.Fires[i];
                // Fires with heat turned off are skipped, but they stay in FireManager.Fires.
                if (fire.HeatEnabled)
                {
                    tempRect = fire.HeatEffectRect;
                    tempRect.X += (int)ShakeOffset.X;
                    tempRect.Y += (int)ShakeOffset.Y;
                    CTMain.SpriteBatch.Draw(texHeat, fire.HeatEffectRect, CTHUD.cWhite);
                }
            }

            CTMain.SpriteBatch.End();

            // The same effect object is reconfigured for the Shockwave technique: a smaller
            // magnitude, a zero timer, and alpha neither stored nor used.
            fxHeat.Parameters["Magnitude"].SetValue(0.08f);
            fxHeat.Parameters["Timer"].SetValue(0f);
            fxHeat.Parameters["StoreAlpha"].SetValue(false);
            fxHeat.Parameters["UseAlpha"].SetValue(false);
            fxHeat.CurrentTechnique = fxHeat.Techniques["Shockwave"];
            fxHeat.CurrentTechnique.Passes[0].Apply();


            CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendStateOpaque, null, null, null, fxHeat);


            // Draw power up effect
            foreach (LevelObject lvlObj in LevelCurrent.ListAllObjects)
            {
                // Like the zapper test, this checks for the exact puShockwave type. The sprite
                // reuses the object's own position, rotation, origin, scale and flip, so the
                // distortion follows the power-up.
                if (lvlObj.Type == typeof(puShockwave))
                {
                    // Get Pretty
                    CTMain.SpriteBatch.Draw(texShockwaveFX, lvlObj.Position, null, CTHUD.cWhite, lvlObj.Rotation, lvlObj.Origin, lvlObj.Scale, lvlObj.SpriteEffects, 0f);
                }
            }

            // Ending here flushes the shockwave sprites before the bubble passes reconfigure other
            // shaders.
            CTMain.SpriteBatch.End();


            /// NEW BUBBLE EFFECT
            /// First, we must grab what is behind the bubbles.
            /// 
            foreach (Bubble bub in BubbleManager.Bubbles)
            {
                // Each bubble gets its own Begin and End, because Position is an effect parameter
                // and every bubble needs its own value for the effect to sample around it.
                fxBubble.Parameters["Magnitude"].SetValue(0.1f);
                fxBubble.Parameters["Width"].SetValue(CTMain.graphics.GraphicsDevice.Viewport.Width);
                fxBubble.Parameters["Height"].SetValue(CTMain.graphics.GraphicsDevice.Viewport.Height);
                // ShakeOffset is added both to the parameter and to the draw position at the next
                // line, so the refraction stays centered on the bubble during screen shake.
                fxBubble.Parameters["Position"].SetValue(bub.Position + ShakeOffset);
                fxBubble.CurrentTechnique = fxBubble.Techniques["Bubbles"];
                fxBubble.CurrentTechnique.Passes[0].Apply();

                // This batch uses CTMain.BlendStateNonPremultiplied rather than this class's
                // BlendStateNonPre field.
                CTMain.SpriteBatch.Begin(SpriteSortMode.BackToFront, CTMain.BlendStateNonPremultiplied, null, null, null, fxBubble);
                // Relative to the plain bubble drawn later, the origin is doubled and the scale
                // halved. For example, an origin of (32,32) at scale 1 becomes (64,64) at scale
                // 0.5.
                CTMain.SpriteBatch.Draw(texFXbubbleEffect, bub.Position + ShakeOffset, null, CTHUD.cWhite, 0f, (bub.Origin * 2f), bub.Scale * 0.5f, SpriteEffects.None, 0f);
                CTMain.SpriteBatch.End();
            }


            /// Draw actual bubbles
            /// 
            CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateNonPre);


            // The visible bubbles are drawn in a single deferred batch after all refraction
            // passes, so they sit on top of the distortion.
            foreach (Bubble bub in BubbleManager.Bubbles)
            {
                // cTranslucent keeps the bubble shell see-through. These bubbles are drawn without
                // ShakeOffset, unlike the refraction pass above.
                CTMain.SpriteBatch.Draw(texFXbubble, bub.Position, null, CTHUD.cTranslucent, 0f, bub.Origin, bub.Scale, SpriteEffects.None, sortParticleFX);

            }

            // Closing this batch before the flashes keeps the bubble and flash layers in separate
            // batches, drawn in that order.
            CTMain.SpriteBatch.End();





            // Deferred mode draws sprites in call order, so later sprites cover earlier ones
            // regardless of the depth argument.
            CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateNonPre);


            /// FLASH IT
            /// 
            for (int i = ExplosionManager.Flashes.Count - 1; i >= 0; i--)
            {
                // Each flash brings its own color, so any fading comes from whatever sets
                // flash.Color.
                flash = ExplosionManager.Flashes[i];
                // All flashes share the fixed origin vec256 and differ only in position, color and
                // scale.
                CTMain.SpriteBatch.Draw(texExplosionFlash, flash.Position + ShakeOffset, null, flash.Color, 0f, vec256, flash.Scale, SpriteEffects.None, 0f);
            }

            // Ending here keeps the flashes separate from the HUD batch that follows.
            CTMain.SpriteBatch.End();


            /// Detect light render pass, don't draw gameplay stuff if not required
            /// 
            CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateNonPre);

            // During a light pass the arrows, targets and powerup slots are skipped, but the
            // bounding-box debug draw below still runs.
            if (!LightPass)
            {
                // Target arrows
                if (LevelCurrent.TargetPlayer1 != null)
                {
                    CTMain.SpriteBatch.Draw(
                    texTargetArrow, posTargetPlayer[0] + ShakeOffset, null,
                    arrowColor[0], LevelCurrent.TargetPlayer1.Rotation - (fFillBarRotation) - (CTMain.PlayerInfo.Invert == 1 || CTMain.PlayerInfo.Invert == 3 ? MathHelper.ToRadians(180f) : 0f),
                    posArrowOrigin, fArrowScale[0], SpriteEffects.None, sortHUD + 0.0001f);
                }
                // For player 2 the 180-degree flip applies when Invert is 2 or 3, so Invert 3
                // flips both arrows.
                if (LevelCurrent.TargetPlayer2 != null)
                {
                    // A scale of 0.25 gives 255 - (int)63.75 = 192, and a full scale of 1 gives 0.
                    // The source X therefore moves across texTargetFillColor as the arrow grows.
                    rectTargetFillColor.X = (int)(255 - (int)(fArrowScale[1] * 255f));
                    texTargetFillColor.GetData(0, rectTargetFillColor, arrowColor, 0, 1);
                    // The +0.0001 depth is meant to layer the arrow above the target. In this
                    // deferred batch, though, call order decides what is on top.
                    CTMain.SpriteBatch.Draw(texTargetArrow
                        , posTargetPlayer[1] + ShakeOffset
                        , null
                        , arrowColor[0]
                        , LevelCurrent.TargetPlayer2.Rotation - (fFillBarRotation) - (CTMain.PlayerInfo.Invert == 2 || CTMain.PlayerInfo.Invert == 3 ? MathHelper.ToRadians(180f) : 0f), posArrowOrigin, fArrowScale[1], SpriteEffects.None, sortHUD + 0.0001f);
                }


                // Targets
                CTMain.SpriteBatch.Draw(texTarget
            , posTargetPlayer[0] + ShakeOffset
            , null, CTHUD.cWhite, LevelCurrent.TargetPlayer1.Rotation, LevelCurrent.TargetPlayer1.DrawOrigin, 1f
            , SpriteEffects.None, sortHUD);

                // Target 2 for network games
                if (LevelCurrent.TargetPlayer2 != null)
                    CTMain.SpriteBatch.Draw(texTarget
                , posTargetPlayer[1] + ShakeOffset
                , null, CTHUD.cWhite, LevelCurrent.TargetPlayer2.Rotation, LevelCurrent.TargetPlayer2.DrawOrigin, 1f
                , SpriteEffects.None, sortHUD);






                /// === Powerup Slots ===
                /// 
                if (LevelCurrent.RulesetType == RulesetType.Multiplayer || LevelCurrent.Name == strLaser)
                {
                    // The laser level shows slots for one player only; multiplayer shows slots for
                    // two, which requires two entries in TargetPlayer and the slot arrays.
                    for (int i = 0; i < (LevelCurrent.Name == strLaser ? 1 : 2); i++)
                    {
                        // Draw Each Powerup
                        if (PowerupSlot1[i] != PowerupType.None)
                            CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelStyle.Debug, 56)
                                , TargetPlayer[i].Position + (vecPowerupLeft[i] * 48f)
                                , PowerupSlot1Frame[i],
                            CTHUD.cWhite, 0f, vec64, 0.5f, SpriteEffects.None, sortHUD);

                        // The second slot mirrors the first on the vecPowerupRight side.
                        if (PowerupSlot2[i] != PowerupType.None)
                            CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelStyle.Debug, 56)
                                , TargetPlayer[i].Position + (vecPowerupRight[i] * 48f)
                                , PowerupSlot2Frame[i],
                                CTHUD.cWhite, 0f, vec64, 0.5f, SpriteEffects.None, sortHUD);

                        // The slot frame is drawn after its icon, so in this deferred batch it
                        // lies on top. It shows translucent when the slot is empty.
                        CTMain.SpriteBatch.Draw(texPowerupSlot,
                            TargetPlayer[i].Position + (vecPowerupLeft[i] * 48f), null,
                            PowerupSlot1[i] == PowerupType.None ? CTHUD.cTranslucent : CTHUD.cWhite, 0f, vec32, 1f, SpriteEffects.None, sortHUD);

                        // The right slot frame follows the same empty-means-translucent rule as
                        // the left one.
                        CTMain.SpriteBatch.Draw(texPowerupSlot, TargetPlayer[i].Position + (vecPowerupRight[i] * 48f), null,
                            PowerupSlot2[i] == PowerupType.None ? CTHUD.cTranslucent : CTHUD.cWhite, 0f, vec32, 1f, SpriteEffects.None, sortHUD);


                    }
                }

            }


            /// BOUNDING BOXES
            /// 
            if (ShowBoundingBoxes)
                foreach (LevelObject lo in LevelCurrent.ListAllObjects)
                    CTMain.SpriteBatch.Draw(texTargetFillBar, lo.BoundingRectangle, CTHUD.cWhite);


            // This single End closes the HUD batch whether or not LightPass skipped its contents.
            CTMain.SpriteBatch.End();



            /// Preview Ghost
            /// 
            if (PhysObject.GhostVisible)
            {
                // Alpha blending is used so that GhostAlpha, multiplied into the colors, fades the
                // whole preview.
                CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateAlphaBlend);

                // Indices 0 through 6 are dots and index 7 is the arrowhead, so GhostVectors needs
                // at least 8 entries.
                for (int i = 0; i < 7; i++)
                    CTMain.SpriteBatch.Draw(texPreviewDot, PhysObject.GhostVectors[i], null, PhysObject.GhostColor * PhysObject.GhostAlpha, 0f, vec32, 1f, SpriteEffects.None, 0f);

                // Both the dots and the arrow share GhostColor, which StoreGhostColorAndScale
                // copies from the fill-color lookup.
                CTMain.SpriteBatch.Draw(texPreviewArrow, PhysObject.GhostVectors[7], null, PhysObject.GhostColor * PhysObject.GhostAlpha,
                    PhysObject.GhostArrowAngle, vec32, 1f, SpriteEffects.None, 0f);

                // The preview arrow uses the angle and clamped scale saved by
                // StoreGhostColorAndScale and is drawn at the position captured then, not at the
                // live target.
                CTMain.SpriteBatch.Draw(
                    texTargetArrow, PhysObject.GhostTargetPosition + ShakeOffset, null, PhysObject.GhostColor * PhysObject.GhostAlpha, PhysObject.GhostTargetArrowAngle, posArrowOrigin, PhysObject.GhostTargetArrowScale, SpriteEffects.None, sortHUD + 0.0001f);

                // The ghost target is turned 90 degrees from the arrow angle and borrows
                // TargetPlayer1's draw origin.
                CTMain.SpriteBatch.Draw(texTarget
                   , PhysObject.GhostTargetPosition + ShakeOffset
                   , null, CTHUD.cWhite * PhysObject.GhostAlpha,
                    PhysObject.GhostTargetArrowAngle + MathHelper.ToRadians(90), LevelCurrent.TargetPlayer1.DrawOrigin, 1f
                   , SpriteEffects.None, sortHUD);

                // This End closes the batch opened for the preview ghost; it runs only when that
                // batch was begun.
                CTMain.SpriteBatch.End();
            }

            // This restores player 1's arrow color after the player 2 lookup. The dot ghost below
            // and the next frame's player 1 arrow both depend on it.
            rectTargetFillColor.X = (int)(255 - (int)(fArrowScale[0] * 255f));
            texTargetFillColor.GetData(0, rectTargetFillColor, arrowColor, 0, 1);

            /// Dot Ghost
            /// 
            if (GhostVisible && GhostDots > 0)
            {
                // The dot ghost is a separate batch, drawn last and above everything else in this
                // method.
                CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateAlphaBlend);

                // Dots take indices 0 through GhostDots - 2, and the arrowhead takes the last
                // index. The GhostDots > 0 guard stops the arrow index from becoming -1; with
                // GhostDots equal to 1, only the arrow is drawn.
                for (int i = 0; i < GhostDots - 1; i++)
                    CTMain.SpriteBatch.Draw(texPreviewDot, GhostPosition[i], null, lvlHighlightObject[0] != null ? arrowColor[0] : CTHUD.cWhite * GhostAlpha, 0f, vec32, 1f, SpriteEffects.None, 0f);

                // The conditional binds before the multiply, so GhostAlpha fades only the white
                // color. When player 1 has a highlighted object, arrowColor[0] is used at full
                // strength.
                CTMain.SpriteBatch.Draw(texPreviewArrow, GhostPosition[GhostDots - 1], null, lvlHighlightObject[0] != null ? arrowColor[0] : CTHUD.cWhite * GhostAlpha,
                    GhostArrowAngle, vec32, 1f, SpriteEffects.None, 0f);

                // This End closes the dot ghost batch, which is the last batch opened in
                // DrawCompositeEffects.
                CTMain.SpriteBatch.End();
            }
        }
        #endregion

        /// <summary>
        /// Want to be able to see the arrow that will be used when you release.
        /// This will store the necessary information for the latest arrow in array index position 2.
        /// </summary>
        /// 
        public void StoreGhostColorAndScale(Vector2 tempVec)
        {
            // GhostAvailable is cleared each time a snapshot is stored.
            PhysObject.GhostAvailable = false;
            // The target position is captured at this moment, so the preview stays where the
            // player's target was even if the target later moves.
            PhysObject.GhostTargetPosition = TargetPlayer[0].Position;
            PhysObject.GhostTargetArrowScale = (tempVec.Length());
            // Clamping keeps the scale between 0 and 1, which keeps the color lookup column
            // between 0 and 255.
            PhysObject.GhostTargetArrowScale = MathHelper.Clamp(PhysObject.GhostTargetArrowScale, 0f, 1f);
            // For example, tempVec (0.6, 0.8) has length 1, so the scale is 1, the fill column is
            // 0 and the angle is Atan2(0.8, 0.6), about 0.927 radians.
            PhysObject.GhostTargetArrowAngle = (float)Math.Atan2(tempVec.Y, tempVec.X);
            rectTargetFillColor.X = (int)(255 - (int)(PhysObject.GhostTargetArrowScale * 255f));
            // This uses arrowColor[0] as scratch, so it replaces whatever arrow color was stored
            // there.
            texTargetFillColor.GetData(0, rectTargetFillColor, arrowColor, 0, 1);
            // The looked-up color is copied into GhostColor because arrowColor[0] will be
            // overwritten later.
            PhysObject.GhostColor = arrowColor[0];
        }

        #region Draw Special Level Backgrounds


        /// <summary>
        /// Backgrounds are semi-static for some levels, and need to be fixed to the corners of the screen.
        /// </summary>
        public static void PrepSpecialLevelBackgrounds()
        {
            // These are the default origin values; they remain in place for any style or viewport
            // height that no branch below handles.
            vecBackgroundOrigin.X = 640;
            vecBackgroundOrigin.Y = 360;
            // The background is positioned at the screen center, and only the origin varies by
            // style and height.
            vecBackgroundPos.X = vecCenterScreen.X;

            // Always create the splash that falls from the sky
            CTMain.ParticleManager.peRainSplash = CTMain.ParticleManager.CreateFX_RainSplash();

            // The Y position is set after the rain splash is created, but the order has no effect
            // because the particle call does not use these fields.
            vecBackgroundPos.Y = vecCenterScreen.Y;
            // Storm levels add a rain zone and center the origin vertically using integer
            // division, so a 720-pixel viewport gives 360.
            if (LevelCurrent.LevelStyle == LevelStyle.Storm)
            {
                CTMain.ParticleManager.CreateFX_RainZone();
                vecBackgroundOrigin.Y = CTMain.graphics.GraphicsDevice.Viewport.Height / 2;
            }

            else
                if (LevelCurrent.LevelStyle == LevelStyle.Forest)
                {
                    // Each style chooses its Y origin for viewport heights of exactly 720, 800 or
                    // 960. Any other height keeps 360; for example, a Forest level at height 1080
                    // keeps 360.
                    if (CTMain.graphics.GraphicsDevice.Viewport.Height == 720)
                    {
                        vecBackgroundOrigin.Y = 415;
                    }
                    else if (CTMain.graphics.GraphicsDevice.Viewport.Height == 800)
                    {
                        vecBackgroundOrigin.Y = 419;
                    }
                    else if (CTMain.graphics.GraphicsDevice.Viewport.Height == 960)
                    {
                        // In every listed style, the 960-pixel case uses 480, which is half that
                        // height.
                        vecBackgroundOrigin.Y = 480;
                    }
                }
                else if (LevelCurrent.LevelStyle == LevelStyle.Tropics)
                {
                    // Tropics uses the same exact-height lookup with its own values and creates no
                    // particle zone.
                    if (CTMain.graphics.GraphicsDevice.Viewport.Height == 720)
                    {
                        vecBackgroundOrigin.Y = 564;
                    }
                    else if (CTMain.graphics.GraphicsDevice.Viewport.Height == 800)
                    {
                        vecBackgroundOrigin.Y = 506;
                    }
                    else if (CTMain.graphics.GraphicsDevice.Viewport.Height == 960)
                    {
                        vecBackgroundOrigin.Y = 480;
                    }
                }
                else if (LevelCurrent.LevelStyle == LevelStyle.Autumn)
                {

                    // Autumn creates two leaf zones before choosing its origin.
                    CTMain.ParticleManager.CreateFX_LeafZone1();
                    CTMain.ParticleManager.CreateFX_LeafZone2();

                    // As in the other styles, the height must equal one of the three values
                    // exactly for the origin to change.
                    if (CTMain.graphics.GraphicsDevice.Viewport.Height == 720)
                    {
                        vecBackgroundOrigin.Y = 362;
                    }
                    else if (CTMain.graphics.GraphicsDevice.Viewport.Height == 800)
                    {
                        vecBackgroundOrigin.Y = 402;
                    }
                    else if (CTMain.graphics.GraphicsDevice.Viewport.Height == 960)
                    {
                        vecBackgroundOrigin.Y = 480;
                    }
                }

                else if (LevelCurrent.LevelStyle == LevelStyle.Debug)
                {
                    // The Debug style is handled like the visual styles, with its own origin
                    // values.
                    if (CTMain.graphics.GraphicsDevice.Viewport.Height == 720)
                    {
                        vecBackgroundOrigin.Y = 544;
                    }
                    else if (CTMain.graphics.GraphicsDevice.Viewport.Height == 800)
                    {
                        vecBackgroundOrigin.Y = 502;
                    }
                    else if (CTMain.graphics.GraphicsDevice.Viewport.Height == 960)
                    {
                        vecBackgroundOrigin.Y = 480;
                    }
                }
                else if (LevelCurrent.LevelStyle == LevelStyle.Snowy)
                {
                    // Snowy creates a snow zone and then chooses its origin from the viewport
                    // height.
                    CTMain.ParticleManager.CreateFX_SnowZone();
                    if (CTMain.graphics.GraphicsDevice.Viewport.Height == 720)
                    {
                        vecBackgroundOrigin.Y = 445;
                    }
                    else if (CTMain.graphics.GraphicsDevice.Viewport.Height == 800)
                    {
                        vecBackgroundOrigin.Y = 472;
                    }
                    else if (CTMain.graphics.GraphicsDevice.Viewport.Height == 960)
                    {
                        vecBackgroundOrigin.Y = 480;
                    }

                }
                else if (LevelCurrent.LevelStyle == LevelStyle.Desert)
                {
                    // Desert creates no particle zone and only adjusts the origin.
                    if (CTMain.graphics.GraphicsDevice.Viewport.Height == 720)
                    {
                        vecBackgroundOrigin.Y = 388;
                    }
                    else if (CTMain.graphics.GraphicsDevice.Viewport.Height == 800)
                    {
                        vecBackgroundOrigin.Y = 402;
                    }
                    else if (CTMain.graphics.GraphicsDevice.Viewport.Height == 960)
                    {
                        vecBackgroundOrigin.Y = 480;
                    }
                }
        }



        #endregion



        #region Draw Selected Object

        /// <summary>
        /// Draws the highlighted object of each player at half scale into rtPhysSelect, with player
        /// 0 at vec64 and player 1 at vec192. It then runs the Selection shader into
        /// rtPhysSelectFinal and blurs that target into texPhysSelectFinal. The early return checks
        /// both array slots, so lvlHighlightObject needs two entries even in single-player.
        /// </summary>
        public void DrawSelectedObject()
        {
            // Bail out if no objects were selected
            if (lvlHighlightObject[0] == null && lvlHighlightObject[1] == null)
                return;

            // Set the selection target
            graphicsDevice.SetRenderTarget(rtPhysSelect);
            // Clearing to transparent black leaves only the object silhouettes with alpha, which
            // the selection shader then outlines.
            graphicsDevice.Clear(CTHUD.cTransparentBlack);

            // Draw the object
            CTMain.SpriteBatch.Begin();
            // Only the first NumPlayers slots are drawn, even if a later slot holds an object.
            for (int player = 0; player < LevelCurrent.Ruleset.NumPlayers; player++)
            {

                if (lvlHighlightObject[player] != null)
                {
                    // Animated objects are cut from their texture by the current frame rectangle,
                    // while static objects use the whole texture.
                    if (lvlHighlightObject[player].AnimationCurrent != null)
                    {
                        // Animated
                        CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lvlHighlightObject[player].TextureID)
                            , player == 0 ? vec64 : vec192,
                            lvlHighlightObject[player].AnimationCurrent.animationFrame
                            , lvlHighlightObject[player].Color, lvlHighlightObject[player].Rotation, lvlHighlightObject[player].Origin, lvlHighlightObject[player].Scale * 0.5f, lvlHighlightObject[player].SpriteEffects, 0f);
                    }
                    else
                    {
                        // Static
                        CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lvlHighlightObject[player].TextureID), player == 0 ? vec64 : vec192, null, lvlHighlightObject[player].Color, lvlHighlightObject[player].Rotation, lvlHighlightObject[player].Origin, lvlHighlightObject[player].Scale * 0.5f, lvlHighlightObject[player].SpriteEffects, 0f);

                    }
                }

            }
            // Ending this batch before switching targets ensures the sprites reach rtPhysSelect
            // before it is read as a texture.
            CTMain.SpriteBatch.End();

            // Apply the glow effect
            graphicsDevice.SetRenderTarget(rtPhysSelectFinal);
            fxSelection.CurrentTechnique = fxSelection.Techniques["Selection"];
            // After SetRenderTarget, the viewport matches rtPhysSelectFinal, so Width and Height
            // describe that target.
            fxSelection.Parameters["Width"].SetValue(graphicsDevice.Viewport.Width);
            fxSelection.Parameters["Height"].SetValue(graphicsDevice.Viewport.Height);
            fxSelection.CurrentTechnique.Passes[0].Apply();
            // Opaque blending copies the shader output unchanged, including any alpha it writes.
            CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateOpaque, null, null, null, fxSelection);
            CTMain.SpriteBatch.Draw(rtPhysSelect, vecZero, CTHUD.cWhite);
            CTMain.SpriteBatch.End();

            // Finish
            graphicsDevice.SetRenderTarget(null);
            // The kernel is set up with 8 and 2f and the offsets with 256 and 128 before every
            // blur, so these values take effect on each call.
            gaussianBlur8.ComputeKernel(8, 2f);
            gaussianBlur8.ComputeOffsets(256, 128);
            // rtGbSelection1[0] and rtGbSelection2[0] are passed to the blur together with
            // rtPhysSelectFinal, and the returned texture becomes texPhysSelectFinal.
            texPhysSelectFinal = gaussianBlur8.PerformGaussianBlur(rtPhysSelectFinal, rtGbSelection1[0], rtGbSelection2[0], CTMain.SpriteBatch);
        }
        #endregion


        /// <summary>
        /// We need to check and verify if any special level scores may need updating
        /// We will verify a local different instance of the ruleset's read-only values to see if the game player's values are better.
        /// It is okay to do this without the player's input because storing values that the player got at the end of the mode he completed
        /// will not hurt him.
        /// </summary>
        public void CheckSpecialLevelScores()
        {
            // The flag groups every record change so that at most one save is scheduled per call.
            bool flagChangesMade = false;

            // Score modes keep a record only when the new score is strictly higher, so a tie does
            // not overwrite the stored display string.
            if (LevelCurrent.Name == "specialPigeons")
            {
                if (LevelCurrent.Ruleset.Special_Score > CTMain.PlayerInfo.Special_FlayPigeonsScore)
                {
                    CTMain.PlayerInfo.Special_FlayPigeonsScore = LevelCurrent.Ruleset.Special_Score;
                    CTMain.PlayerInfo.SpecialScores[0] = LevelCurrent.Ruleset.Special_strScore;
                    flagChangesMade = true;
                }
            }

            if (LevelCurrent.Name == "specialSaws")
            {
                // In the saws mode a lower time is better. Seconds are compared first, and on a
                // tie Special_Timer times 1000 decides. For example, a stored 12 s with 450 loses
                // to a run of 12 s with Special_Timer 0.3, because 300 is less than 450.
                if (LevelCurrent.Ruleset.Special_TimerSeconds  < CTMain.PlayerInfo.Special_SawsSeconds ||
                    (LevelCurrent.Ruleset.Special_TimerSeconds == CTMain.PlayerInfo.Special_SawsSeconds && (int)(LevelCurrent.Ruleset.Special_Timer * 1000f) < CTMain.PlayerInfo.Special_SawsTenths))
                {
                    // A result whose seconds and tenths are both zero is never saved, so an unset
                    // timer cannot become a record.
                    if(LevelCurrent.Ruleset.Special_TimerSeconds != 0f || LevelCurrent.Ruleset.Special_TimerTenths != 0f)
                    {
                        CTMain.PlayerInfo.Special_SawsSeconds = LevelCurrent.Ruleset.Special_TimerSeconds;
                        CTMain.PlayerInfo.Special_SawsTenths = (int)(LevelCurrent.Ruleset.Special_Timer * 1000f);
                        // The display string joins the ruleset's own seconds and tenths strings
                        // with a colon.
                        CTMain.PlayerInfo.SpecialScores[1] = LevelCurrent.Ruleset.Special_strSeconds + ":" + LevelCurrent.Ruleset.Special_strTenths;
                        flagChangesMade = true;
                    }
                }
            }

            // The massacre mode uses the same strictly-higher rule and stores its string in slot
            // 2.
            if (LevelCurrent.Name == "specialMassacre")
            {
                if (LevelCurrent.Ruleset.Special_Score > CTMain.PlayerInfo.Special_MassacreScore)
                {
                    CTMain.PlayerInfo.Special_MassacreScore = LevelCurrent.Ruleset.Special_Score;
                    CTMain.PlayerInfo.SpecialScores[2] = LevelCurrent.Ruleset.Special_strScore;
                    flagChangesMade = true;
                }
            }

            // The laser mode writes its best score and string into slot 3.
            if (LevelCurrent.Name == "specialLaser")
            {
                if (LevelCurrent.Ruleset.Special_Score > CTMain.PlayerInfo.Special_LaserScore)
                {
                    CTMain.PlayerInfo.Special_LaserScore = LevelCurrent.Ruleset.Special_Score;
                    CTMain.PlayerInfo.SpecialScores[3] = LevelCurrent.Ruleset.Special_strScore;
                    flagChangesMade = true;
                }
            }

            // In the arena mode a longer survival time is better. For example, 2 min 5 s gives
            // 125, which beats a stored 1 min 50 s at 110.
            if (LevelCurrent.Name == "specialArena")
            {
                if ((LevelCurrent.Ruleset.Special_TimerMinutes * 60) + LevelCurrent.Ruleset.Special_TimerSeconds >
                      (CTMain.PlayerInfo.Special_RainMinutes * 60) + CTMain.PlayerInfo.Special_RainSeconds)
                {
                    // The arena record is stored in the Rain fields of PlayerInfo, with its string
                    // in slot 4.
                    CTMain.PlayerInfo.Special_RainMinutes = LevelCurrent.Ruleset.Special_TimerMinutes;
                    CTMain.PlayerInfo.Special_RainSeconds = LevelCurrent.Ruleset.Special_TimerSeconds;
                    CTMain.PlayerInfo.SpecialScores[4] = LevelCurrent.Ruleset.Special_strMinutes + ":" + LevelCurrent.Ruleset.Special_strSeconds;
                    flagChangesMade = true;
                }
            }
            // The boss mode uses the strictly-higher rule and stores its string in slot 5.
            if (LevelCurrent.Name == "specialBoss")
            {
                if (LevelCurrent.Ruleset.Special_Score > CTMain.PlayerInfo.Special_BossScore)
                {
                    CTMain.PlayerInfo.Special_BossScore = LevelCurrent.Ruleset.Special_Score;
                    CTMain.PlayerInfo.SpecialScores[5] = LevelCurrent.Ruleset.Special_strScore;
                    flagChangesMade = true;
                }
            }

            // The save is only scheduled here, not written immediately.
            if (flagChangesMade)
            {
                StorageHandler.ScheduleSavePlayerProgress();
            }

            // The flag is set even when no record changed, which tells callers the check has
            // already run.
            HasCheckedSpecialScores = true;
        }




        /// <summary>
        /// Renders the heat areas of all heat-enabled fires into rtFireHeat with StoreAlpha set,
        /// producing the mask that DrawCompositeEffects binds to texture slot 7. It reads fireTimer
        /// but does not advance it, so the mask uses the timer value from the last composite pass.
        /// </summary>
        public void CreateHeatAlpha(GameTime gameTime)
        {
            // Set the heat target
            graphicsDevice.SetRenderTarget(rtFireHeat);
            // The clear makes every pixel outside a fire's heat rectangle transparent, so the mask
            // is empty where there is no heat.
            graphicsDevice.Clear(CTHUD.cTransparentBlack);

            // Draw the object
            fxHeat.Parameters["Magnitude"].SetValue(0.1f);
            fxHeat.Parameters["Width"].SetValue(CTMain.graphics.GraphicsDevice.Viewport.Width);
            fxHeat.Parameters["Height"].SetValue(CTMain.graphics.GraphicsDevice.Viewport.Height);
            fxHeat.Parameters["Timer"].SetValue(fireTimer);
            fxHeat.Parameters["StoreAlpha"].SetValue(true);
            fxHeat.Parameters["UseAlpha"].SetValue(true);
            fxHeat.CurrentTechnique = fxHeat.Techniques["Heat"];
            fxHeat.CurrentTechnique.Passes[0].Apply();
            // Alpha blending lets overlapping heat rectangles combine in the mask, unlike the
            // opaque pass in DrawCompositeEffects.
            CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendStateAlphaBlend, null, null, null, fxHeat);

            for (int i = FireManager.Fires.Count - 1; i >= 0; i--)
            {
                fire = FireManager.Fires[i];
                if (fire.HeatEnabled)
                {
                    // No ShakeOffset is applied here; the rectangles are drawn exactly as
                    // HeatEffectRect gives them.
                    CTMain.SpriteBatch.Draw(texHeat, fire.HeatEffectRect, CTHUD.cWhite);
                }
            }

            CTMain.SpriteBatch.End();

            // The render target has to be released before rtFireHeat can be used as a texture, as
            // it is through texTarget_HeatMask.
            graphicsDevice.SetRenderTarget(null);

            // texTarget_HeatMask now refers to the render target itself, so it reflects whatever
            // is next rendered into rtFireHeat.
            texTarget_HeatMask = rtFireHeat;
        }
    }
}

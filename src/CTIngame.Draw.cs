/*
 * Renders each in-game frame as a chain of offscreen passes, then composites the results onto the
 * back buffer. Draw runs the sequence: a solid-object mask, a lighting build through
 * CreateLightOverlay when no light map exists yet, a sorted full-scene composite from DrawRoutine,
 * a post-processing buffer, and the final screen draw with shake offset and splash distortion from
 * DrawWaterSplashes. DrawRoutine runs in three modes, chosen by its SolidObjectsOnly argument and
 * the LightPass field. It shares the stencil buffer and the texLight_Mask and texTarget_Mask
 * fields with Draw. JunkExistingLevelItems separately detaches the current level's rules and
 * objects from their subscriptions.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;


namespace CuteThingsDyingViolently
{
    public partial class CTIngame : DrawableGameComponent
    {
        /// <summary>
        /// Builds the frame in a fixed order, because later passes sample render targets filled by
        /// earlier ones. Moving a pass changes what the later ones read. The intermediate targets
        /// are filled in every game state, but only Ingame and Preview put anything on screen here.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Set for the whole of Draw and cleared only at its end, so it reads true while any
            // pass below runs.
            IsDrawing = true;

            #region SelectedObject-Object Comp

            DrawSelectedObject();

            #endregion            
            #region Solid Object Mask

            // If we want shadows, create a "target mask" of just solid objects.
            {
                // This pass draws solid objects only. The result becomes texTarget_Mask, which
                // DrawRoutine later stamps into the stencil buffer for the stencil-tested batches
                // to read.
                graphicsDevice.SetRenderTarget(rtMask);
                graphicsDevice.Clear(CTHUD.cTransparentBlack);

                // With true, DrawRoutine returns right after its solid-object batch, so no
                // background, lights or characters reach the mask.
                DrawRoutine(gameTime, true);

                // Binding the next target unbinds rtMask so it can be sampled as a texture.
                // rtLightMaskOriginal stays bound, and the lighting branch below clears and draws
                // into it.
                graphicsDevice.SetRenderTarget(rtLightMaskOriginal);
                // Kept as a texture for the transparency stencil pass in DrawRoutine.
                texTarget_Mask = rtMask;

                // If we want blood decals, create blood decals after we have our shadow mask.
                if (texLight_Mask != null)
                {
                    // Within this method texLight_Mask only becomes non-null through the lighting
                    // branch below. Blood decals are therefore skipped on the frame the light map
                    // is first built, and on every frame before that.
                    DrawBloodDecals();
                }
            }

            #endregion
            #region Create Light Overlay

            // If we want lighting, set a flag, draw the level, then create a "lightmask" with all lit objects, and create the light overlay.
            // Creating the lighting is very process-intensive and slow, so don't do it unless we absolutely have to.
            if (texLight_Mask == null && InitOffset == -1)
            {
                // The branch runs only while texLight_Mask is null and InitOffset is -1.
                // CreateLightOverlay leaves texLight_Mask pointing at rtLightCompile, so the
                // branch does not run again until that field is reset to null.
                graphicsDevice.Clear(CTHUD.cTransparentBlack);

                // LightPass makes DrawRoutine leave out the background and LevelColoredObject
                // instances. It stays set for both solid passes below.
                LightPass = true;

                // Fills rtLightMaskOriginal; DrawRoutine clears colour and stencil again at its
                // start.
                DrawRoutine(gameTime, true);

                // Binding rtLightMaskEditable frees rtLightMaskOriginal, which becomes the mask
                // that CreateLightOverlay blurs.
                graphicsDevice.SetRenderTarget(rtLightMaskEditable);
                texLight_Mask = rtLightMaskOriginal;

                graphicsDevice.Clear(CTHUD.cTransparentBlack);

                // The second solid pass fills rtLightMaskEditable, which becomes
                // texLight_MaskBackup. CreateLightOverlay binds it to texture slot 10 for the
                // GlobalLight shader.
                DrawRoutine(gameTime, true);

                // rtFinalComposite is bound so rtLightMaskEditable can be sampled.
                // CreateLightOverlay rebinds targets itself and ends with rtFinalComposite bound.
                graphicsDevice.SetRenderTarget(rtFinalComposite);
                texLight_MaskBackup = rtLightMaskEditable;

                // Cleared before CreateLightOverlay and before the full pass below, which would
                // otherwise skip the background and colored objects.
                LightPass = false;

                CreateLightOverlay();
            }

            #endregion
            #region Draw All Objects to Scene

            // Sort objects we'll be drawing by draw order. Have to also add in drawordermodifier because that has a change.
            LevelCurrent.ListAllObjects.Sort(delegate(LevelObject o1, LevelObject o2)
            {
                // The comparison uses 1 minus the effective draw order, so a higher DrawOrder plus
                // DrawOrderModifier sorts first. For sums of 0.8 and 0.3 the keys are 0.2 and 0.7,
                // so the 0.8 object comes first. List.Sort is not stable, so objects with equal
                // sums may swap between frames. This order decides overlap in DrawRoutine's
                // Immediate and Deferred batches, where layer depth does not sort.
                return (1 - (o1.DrawOrder + o1.DrawOrderModifier)).CompareTo(1 - (o2.DrawOrder + o2.DrawOrderModifier));
            });
		
            // Runs after sorting and before the full composite pass, with the current frame time.
            CreateHeatAlpha(gameTime);
            #region Main Compositing Pass

            // Draw all objects to our composite.
            graphicsDevice.SetRenderTarget(rtFinalComposite);
            // Full pass: background, solids, lights, decals, characters and particles all land in
            // rtFinalComposite.
            DrawRoutine(gameTime, false);

            #region Secondary Texture

            // Set our composite to an alternate texture ( rtFinalCompositeNoAlpha is set to OPAQUE blendstate so doesn't contain alpha ).
            // This will be used for splash distortion.
            graphicsDevice.SetRenderTarget(rtFinalCompositeNoAlpha);
            // Binding rtFinalCompositeNoAlpha unbinds rtFinalComposite, so the final draw can
            // sample it as texFinalComposite.
            texFinalComposite = rtFinalComposite;

            #endregion

            #endregion
            #region Post-Processing Pass
            // Create our composite effects, and clear the buffer first.
            graphicsDevice.SetRenderTarget(rtFinalFX);
            // Cleared to transparent black so DrawCompositeEffects starts from an empty buffer.
            // Pixels it leaves untouched stay transparent when this buffer is alpha-blended over
            // the composite at the end.
            graphicsDevice.Clear(CTHUD.cTransparentBlack);
            DrawCompositeEffects(gameTime);

            // A null target returns drawing to the back buffer and frees rtFinalFX to be sampled
            // as texFinalFX.
            graphicsDevice.SetRenderTarget(null);
            texFinalFX = rtFinalFX;

            // Runs with the back buffer bound, before the final draws. Those draws read the
            // stencil through stReadFromBuffer1 only while CTMain.bTransitioning or EndLevelCheck
            // is set.
            PrepareEndLevelStencils(gameTime);
            #endregion
        
            #endregion      
            #region Draw Final

            // In any other game state the offscreen targets are still built, but nothing here
            // reaches the screen.
            if (CTMain.GameState == GameState.Ingame || CTMain.GameState == GameState.Preview)
            {
                // Draw base composite.
                if (CTMain.bTransitioning || EndLevelCheck)
                {
                    // Opaque blending overwrites the back buffer with the composite. During a
                    // transition or end-level check, the stencil state restricts the draw
                    // according to the stencil prepared above.
                    CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendStateOpaque, null, CTMain.stReadFromBuffer1, null);
                }
                else
                {
                    CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendStateOpaque);
                }
                
                // Position and origin are both vecCenterScreen, so they cancel and the texture's
                // top-left corner lands at ShakeOffset. A ShakeOffset of (3, -2) moves the whole
                // frame 3 pixels right and 2 up. The layer depth of 1 has no effect in Immediate
                // mode.
                CTMain.SpriteBatch.Draw(texFinalComposite, vecCenterScreen + ShakeOffset, null, CTHUD.cWhite, 0, vecCenterScreen, 1, SpriteEffects.None, 1);
                CTMain.SpriteBatch.End();

                // Draw heat splashes.
                DrawWaterSplashes();

                // Draw our final FX buffer.
                if (CTMain.bTransitioning || EndLevelCheck)
                {
                    CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendStateAlphaBlend, null, CTMain.stReadFromBuffer1, null);
                }
                else
                {
                    CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendStateAlphaBlend);
                }
                
                // The FX buffer is alpha-blended with the same shake offset, so both layers move
                // together.
                CTMain.SpriteBatch.Draw(texFinalFX, vecCenterScreen + ShakeOffset, null, CTHUD.cWhite, 0, vecCenterScreen, 1, SpriteEffects.None, 1);                                
                CTMain.SpriteBatch.End();

                // Draw heat splashes once more.
                DrawWaterSplashes();
            }
            #endregion


            IsDrawing = false;
        }

        /// <summary>
        /// Draws every entry in ExplosionManager.Splashes twice. The first time is a distortion
        /// pass through fxHeat's WaterSplash technique, with texFinalFX in texture slot 6; the
        /// second is plain tinted sprites. Draw calls it after the base composite and again after
        /// the FX buffer. With no splashes, both batches begin and end with nothing drawn.
        /// </summary>
        public void DrawWaterSplashes()
        {
            // Draw heat splashes.
            graphicsDevice.Textures[6] = texFinalFX;
            // These parameters are fixed for every splash. Effect parameters keep their values on
            // the Effect object, so they stay set for any later use of fxHeat until changed.
            fxHeat.Parameters["Magnitude"].SetValue(-0.24f);
            fxHeat.Parameters["Timer"].SetValue(0.0f);
            fxHeat.Parameters["StoreAlpha"].SetValue(false);
            fxHeat.Parameters["UseAlpha"].SetValue(false);

            fxHeat.CurrentTechnique = fxHeat.Techniques["WaterSplash"];
            fxHeat.CurrentTechnique.Passes[0].Apply();

            if (CTMain.bTransitioning || EndLevelCheck)
            {
                // Immediate mode is needed because the Alpha parameter changes per splash. Each
                // Draw is sent at once, after the pass is reapplied with that splash's value. In
                // Deferred mode, every splash would be drawn with the last Alpha set.
                CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendStateNonPre, null, CTMain.stReadFromBuffer1, null, fxHeat);
            }
            else
            {
                CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendStateNonPre, null, null, null, fxHeat);
            }

            foreach (Splash sSplash in ExplosionManager.Splashes)
            {
                fxHeat.Parameters["Alpha"].SetValue(sSplash.Alpha);
                // Reapplying the pass pushes this splash's Alpha to the device before its Draw.
                fxHeat.CurrentTechnique.Passes[0].Apply();
                // The distortion pass draws each splash's SplashNormal texture; its coloured
                // SplashTexture follows in the second batch.
                CTMain.SpriteBatch.Draw(sSplash.SplashNormal, sSplash.Position, null, CTHUD.cWhite, sSplash.Rotation, sSplash.Origin, sSplash.Scale, SpriteEffects.None, 0);
            }

            CTMain.SpriteBatch.End();

            if (CTMain.bTransitioning || EndLevelCheck)
            {
                // The second batch has no effect, so colour comes from SplashTexture tinted by
                // each splash's Color. Deferred is enough because nothing changes between draws.
                CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateNonPre, null, CTMain.stReadFromBuffer1, null, null);
            }
            else
            {
                CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateNonPre);
            }

            foreach (Splash sSplash in ExplosionManager.Splashes)
            {
                CTMain.SpriteBatch.Draw(sSplash.SplashTexture, sSplash.Position, null, sSplash.Color, sSplash.Rotation, sSplash.Origin, sSplash.Scale, SpriteEffects.None, 0);
            }
            CTMain.SpriteBatch.End();
        }

        /// <summary>
        /// Draws the level into whatever target is bound. With SolidObjectsOnly true it draws only
        /// solid-type objects and returns. With false it goes on to lights, stencil-tested decals,
        /// platform pieces, elevators, captured objects, fire, particles and characters. Each batch
        /// is begun and ended here, and later batches depend on stencil contents written by earlier
        /// ones in the same call.
        /// </summary>
        private void DrawRoutine(GameTime gameTime, bool SolidObjectsOnly)
        {
            // If our depth stencil format is incorrect, fix it.
            if (CTMain.graphics.PreferredDepthStencilFormat != DepthFormat.Depth24Stencil8)
            {
                // The stencil states used below need a depth format with stencil bits;
                // Depth24Stencil8 provides 8 of them.
                CTMain.graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            }

            // Set depth stencil state.
            graphicsDevice.DepthStencilState = DepthStencilDefault;
            // Clears colour and stencil but not depth, so each call starts from transparent black
            // and stencil 0, whatever the target held.
            graphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil,
                CTHUD.cTransparentBlack, 0.0f, 0);

            // Draw background, first.
            if (SolidObjectsOnly == false && LightPass == false)
            {
                // The background is drawn only in the full, non-light pass: texture 63 of the
                // level style, opaque, in its own batch, before anything else.
                CTMain.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendStateOpaque);
                CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, 63), vecBackgroundPos, null, CTHUD.cWhite, 0, vecBackgroundOrigin, 1, SpriteEffects.None, sortBackgroundDeep);
                CTMain.SpriteBatch.End();
            }
            {
                // BackToFront sorts by each object's DrawOrder, used as layer depth; larger values
                // are drawn first, further back.
                CTMain.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendStateNonPre);

                // Now draw solid objects.
                foreach (LevelObject lObject in LevelCurrent.ListAllObjects)
                {
                    // Only these four types count as solid. Objects whose CollisionRules is Prison
                    // are skipped even when their type matches.
                    if (lObject.Type == typeof(LevelSolidObject) || lObject.Type == typeof(LevelBreakableObject) || lObject.Type == typeof(Spikes) ||
                        lObject.Type == typeof(LevelColoredObject))
                    {
                        if (lObject.CollisionRules != CollisionRules.Prison)
                        {
                            // If only drawing lit up objects, don't draw unlit objects.
                            // If drawing colored objects, make sure they're enabled.
                            if (LightPass == false || (LightPass == true && lObject.Type != typeof(LevelColoredObject)))
                            {
                                // LevelColoredObject instances appear in mask passes only while
                                // Enabled, and always in the full pass. The LightPass check above
                                // already drops them from light passes.
                                if (lObject.Type != typeof(LevelColoredObject) || (lObject.Type == typeof(LevelColoredObject) && (lObject.Enabled || SolidObjectsOnly == false)))
                                {
                                    // Uses ScreenPosition plus the InitOffset displacement
                                    // (direction times amount), while several batches below use
                                    // Position instead.
                                    CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lObject.TextureID), lObject.ScreenPosition + (lObject.InitOffsetDir * lObject.InitOffsetAmount),
                                        null, lObject.Color, lObject.Rotation, lObject.Origin, lObject.Scale, SpriteEffects.None, lObject.DrawOrder);
                                }
                            }
                        }
                    }
                }

                CTMain.SpriteBatch.End();
            }

            if (SolidObjectsOnly == true)
            {
                // Mask passes end here, so nothing after this point reaches rtMask or the light
                // masks.
                return;
            }


            // Immediate mode, so list order decides what draws over what; the layer depths passed
            // below do not sort.
            CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, CTMain.BlendStateNonPremultiplied);

            // If we're drawing object lights, draw them now.
            if (texLight_Mask != null && InitOffset == -1 && LevelCurrent.LevelStyle != LevelStyle.Snowy
                && LevelCurrent.LevelStyle != LevelStyle.Desert && LevelCurrent.LevelStyle != LevelStyle.Autumn && LevelCurrent.LevelStyle != LevelStyle.Forest
                && LevelCurrent.LevelStyle != LevelStyle.Tropics && LevelCurrent.LevelStyle != LevelStyle.Storm)
            {
                // The built light map is overlaid only once it exists, while InitOffset is -1, and
                // for level styles other than the six excluded here.
                CTMain.SpriteBatch.Draw(texLight_Mask, vecCenterScreen, null, CTHUD.cWhite, 0, vecCenterScreen, 1, SpriteEffects.None, 1);
            }

            // Draw our "lights".
            foreach (LevelObject lObject in LevelCurrent.ListAllObjects)
            {
                if (lObject.Type == typeof(ButtonLight))
                {
                    // Each ButtonLight draws its own texture, then texButtonLightOverlay at the
                    // same place. The 0.1 lower depth does not reorder them in Immediate mode.
                    CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lObject.TextureID), lObject.Position + (lObject.InitOffsetDir * lObject.InitOffsetAmount),
                            null, lObject.Color, lObject.Rotation, lObject.Origin, lObject.Scale, lObject.SpriteEffects, lObject.DrawOrder);
                    CTMain.SpriteBatch.Draw(texButtonLightOverlay, lObject.Position + (lObject.InitOffsetDir * lObject.InitOffsetAmount), null, CTHUD.cWhite,
                        lObject.Rotation, lObject.Origin, lObject.Scale, lObject.SpriteEffects, lObject.DrawOrder - 0.1f);
                }
            }

            CTMain.SpriteBatch.End();


            #region Transparency Affecting Objects

            // Transparency affecting objects.
            // Clear our transparency buffer to fill it with this game cycle's objects that will affect transparency.
            graphicsDevice.Clear(ClearOptions.Stencil, CTHUD.cBlack, 0.0f, 0);

            // Begin spritebatch.
            CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, CTMain.BlendStateNoDraw, null, CTMain.stDrawToBuffer, null, CTMain.AlphaTestEffect);

            // Draw our target mask for setting transparency to the whole buffer.
            CTMain.SpriteBatch.Draw(texTarget_Mask, vecZero, CTHUD.cWhite);

            // The stencil was cleared to 0 just before this batch, so its contents now come from
            // texTarget_Mask alone. They stay until the elevator pass clears them again.
            CTMain.SpriteBatch.End();

            #endregion
            #region Draw Objects

            // Next, draw the solid objects we got masked.
            CTMain.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendStateAlphaBlend, null, CTMain.stReadFromBuffer1, null);

            // Walks the list from the end. Every decal that is not Dynamic is drawn at DrawOrder
            // plus DrawOrderModifier, and BackToFront sorts them by that value. Each one is tested
            // against the solid-object stencil through stReadFromBuffer1.
            for (int i = DecalManager.Decals.Count - 1; i >= 0; i--)
            {
                if (DecalManager.Decals[i].DecalType != DecalType.Dynamic)
                {
                    CTMain.SpriteBatch.Draw(DecalManager.Decals[i].Texture, DecalManager.Decals[i].Position, null, DecalManager.Decals[i].Color,
                                                    DecalManager.Decals[i].Rotation, DecalManager.Decals[i].Origin, DecalManager.Decals[i].Scale, SpriteEffects.None,
                                                    DecalManager.Decals[i].DrawOrder + DecalManager.Decals[i].DrawOrderModifier);
                }
            }

            CTMain.SpriteBatch.End();

            // Draw our blood decals.
            if (UpdateFirstBlood == true)
            {
                CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateNonPre, null, CTMain.stReadFromBuffer1, null);
                // The whole-screen blood target is drawn at the origin once UpdateFirstBlood is
                // set, through the same stencil test.
                CTMain.SpriteBatch.Draw(rtBloodDecals, vecZero, CTHUD.cWhite);
                CTMain.SpriteBatch.End();
            }


            // Due to trying to avoid switching back and forth with Begin/Ends, I need to draw objects piecemeal. Sorry if it seems convoluted :)
            CTMain.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendStateNonPre, null, CTMain.stReadFromBuffer0, null);

            // Draw platform pieces.
            foreach (LevelObject lObject in LevelCurrent.ListAllObjects)
            {
                // Buttons use stReadFromBuffer0 rather than stReadFromBuffer1 against the same
                // solid-object stencil.
                if (lObject.Type == typeof(Button))
                {
                    CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lObject.TextureID), lObject.Position + (lObject.InitOffsetDir * lObject.InitOffsetAmount),
                        null, lObject.Color, lObject.Rotation, lObject.Origin, lObject.Scale, SpriteEffects.None, lObject.DrawOrder);
                }
            }

            CTMain.SpriteBatch.End();


            CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateAlphaBlend);

            // Draw miscellanious level pieces.
            foreach (LevelObject lObject in LevelCurrent.ListAllObjects)
            {
                // Elevators are drawn with no stencil state, so the solid mask does not limit
                // them.
                if (lObject.Type == typeof(Elevator))
                {
                    CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lObject.TextureID), lObject.Position + (lObject.InitOffsetDir * lObject.InitOffsetAmount),
                        null, lObject.Color, lObject.Rotation, lObject.Origin, lObject.Scale, SpriteEffects.None, lObject.DrawOrder);
                }
            }

            CTMain.SpriteBatch.End();


            #region Elevator Masking

            // Render a mask for the elevator transparency.
            graphicsDevice.Clear(ClearOptions.Stencil, CTHUD.cBlack, 0.0f, 0);

            // Clearing the stencil just before this batch discards the solid-object mask. From
            // here on, stReadFromBuffer1 tests against the elevator mask shapes only.
            CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, CTMain.BlendStateNoDraw, null, CTMain.stDrawToBuffer, null, CTMain.AlphaTestEffect);
             
            foreach (LevelObject lObject in LevelCurrent.ListAllObjects)
            {
                if (lObject.Type == typeof(Elevator))
                {
                    // Each elevator stamps texElevatorMask at its offset position, unrotated and
                    // at scale 1, whatever the elevator's own rotation and scale.
                    CTMain.SpriteBatch.Draw(texElevatorMask, lObject.Position + (lObject.InitOffsetDir * lObject.InitOffsetAmount), null, CTHUD.cWhite,
                        0, lObject.Origin, 1, SpriteEffects.None, 0.0f);
                }
            }

            CTMain.SpriteBatch.End();

            #endregion
            // Captured objects and the back elevator door are drawn through the elevator stencil.
            CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendStateAlphaBlend, null, CTMain.stReadFromBuffer1, null);

            // Draw visually captured objects (in cages, and so on).
            foreach (LevelObject lObject in LevelCurrent.ListAllObjects)
            {
                if (lObject.Captured == true)
                {
                    // Captured objects are drawn with their current animation frame, so each one
                    // needs a non-null AnimationCurrent.
                    CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lObject.TextureID), lObject.Position + (lObject.InitOffsetDir * lObject.InitOffsetAmount), lObject.AnimationCurrent.animationFrame,
                        lObject.Color, lObject.Rotation, lObject.Origin, lObject.Scale, lObject.SpriteEffects, lObject.DrawOrder);
                }
            }

            // Draw the back elevator door.
            foreach (LevelObject lObject in LevelCurrent.ListAllObjects)
            {
                if (lObject.Type == typeof(ElevatorDoor))
                {
                    // Doors are drawn white, unrotated and at scale 1, ignoring the object's
                    // Color, Rotation and Scale.
                    CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lObject.TextureID), lObject.Position + (lObject.InitOffsetDir * lObject.InitOffsetAmount),
                        null, CTHUD.cWhite, 0, lObject.Origin, 1, SpriteEffects.None, 1);
                }
            }

            CTMain.SpriteBatch.End();

            #region Sorted Particles

            // In this sorted batch, fire, non-FX particles, characters and powerup bubbles share
            // one depth sort, so particles can land in front of or behind characters.
            CTMain.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendStateNonPre);

            // If we have sorted particle fx, draw fire first.
            foreach (Fire dParticle in FireManager.Fires)
            {
                // Only fires marked Drawable are drawn, at sortParticleFX plus their own modifier.
                if (dParticle.Drawable == true)
                {
                    CTMain.SpriteBatch.Draw(texFire, dParticle.Position, dParticle.AnimationCurrent.animationFrame, CTHUD.cWhite, 0, dParticle.Origin, dParticle.Scale, SpriteEffects.None, sortParticleFX + dParticle.DrawOrderModifier);
                }
            }
            
            // Draw "normal" for sorted bubbles.
            for (int i = 0; i < CTMain.ParticleManager.ActiveEmitters; i++)
            {
                // Emitters at sortParticleFX are left for the last batch; all others sort in here
                // at pDrawSorting plus each particle's UniqueSort. Only the first ActiveEmitters
                // entries of the list are visited, and TotalParticles particles of each.
                if (CTMain.ParticleManager.ParticleEmitterList[i].pDrawSorting != sortParticleFX)
                {
                    for (int i2 = 0; i2 < CTMain.ParticleManager.ParticleEmitterList[i].TotalParticles; i2++)
                    {
                        CTMain.SpriteBatch.Draw(CTMain.ParticleManager.ParticleEmitterList[i].Texture, CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Position,
                                                 null, CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Color,
                                                 CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Rotation, CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Origin,
                                                 CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Scale, SpriteEffects.None,
                                                 CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].ParentEmitter.pDrawSorting + CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].UniqueSort);                      

                        // A particle using texSmokePart01a gets a second sprite, texSmokePart01b,
                        // at the same place, with its depth offset by 0.1.
                        if (CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Texture == texSmokePart01a)
                        {
                            // Draw our smoke texture on the smoke particle.
                            CTMain.SpriteBatch.Draw(texSmokePart01b, CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Position,
                                     null, CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Color,
                                     CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Rotation, CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Origin,
                                     CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Scale, SpriteEffects.None,
                                     CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].ParentEmitter.pDrawSorting + 0.1f + CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].UniqueSort);
                        }
                        
                    }
                }
            }
            // Next draw the faces of all characters.
            foreach (LevelObject lObject in LevelCurrent.ListAllObjects)
            {
                // This filter leaves characters and other loose objects. It excludes the solid,
                // target, button, elevator, door, light, spike and zap types, captured and Prison
                // objects, and anything not Visible.
                if (lObject.Type != typeof(LevelSolidObject) && lObject.Type != typeof(Target) && lObject.Type != typeof(LevelBreakableObject) && lObject.Type != typeof(LevelColoredObject)
                    && lObject.Type != typeof(Button) && lObject.Type != typeof(Elevator) && lObject.Type != typeof(ElevatorDoor) && lObject.Captured == false && lObject.CollisionRules != CollisionRules.Prison
                     && lObject.Type != typeof(ButtonLight) && lObject.Type != typeof(Spikes) && lObject.Type != typeof(ZapZone) && lObject.Visible)
                {
                    #region Object Selection Stuff
                    // A selection frame is drawn for the object in highlight slot 0 or 1 when
                    // texPhysSelectFinal exists. An object in both slots gets only the slot 0
                    // frame. The colour shows whether the same slot's drag object is the
                    // highlighted one.
                    if (lObject == lvlHighlightObject[0] && texPhysSelectFinal != null)
                    {
                        // The frame is drawn at scale 2 around vec64 with depth 0.001 above the
                        // object's, so BackToFront puts it just behind the object.
                        CTMain.SpriteBatch.Draw(texPhysSelectFinal, lObject.ScreenPosition, rectPhysSelectFrame[0], (lvlDragObject[0] == lvlHighlightObject[0] ? CTHUD.cOrange : CTHUD.cSkyBlue), 0, vec64, 2, SpriteEffects.None, lObject.DrawOrder + lObject.DrawOrderModifier + 0.001f);
                    }
                    else if (lObject == lvlHighlightObject[1] && texPhysSelectFinal != null)
                    {
                        CTMain.SpriteBatch.Draw(texPhysSelectFinal, lObject.ScreenPosition, rectPhysSelectFrame[1], (lvlDragObject[1] == lvlHighlightObject[1] ? CTHUD.cGoldenrod : CTHUD.cLilac), 0, vec64, 2, SpriteEffects.None, lObject.DrawOrder + lObject.DrawOrderModifier + 0.001f);
                    }
                    #endregion
                
                    // Objects without an animation draw their whole texture.
                    if (lObject.AnimationCurrent != null)
                    {
                        CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lObject.TextureID), lObject.ScreenPosition + (lObject.InitOffsetDir * lObject.InitOffsetAmount),
                            lObject.AnimationCurrent.animationFrame, lObject.Color, lObject.Rotation, lObject.Origin, lObject.Scale, lObject.SpriteEffects, lObject.DrawOrder + lObject.DrawOrderModifier);
                    }
                    else
                    {
                        CTMain.SpriteBatch.Draw(CTMain.GetTexture(LevelCurrent.LevelStyle, lObject.TextureID), lObject.ScreenPosition + (lObject.InitOffsetDir * lObject.InitOffsetAmount),
                            null, lObject.Color, lObject.Rotation, lObject.Origin, lObject.Scale, lObject.SpriteEffects, lObject.DrawOrder + lObject.DrawOrderModifier);
                    }
                }

                // Draw powerup bubbles.
                if (lObject.Type == typeof(PowerupChild))
                {
                    // Bubbles are drawn for every PowerupChild, whether or not it passed the
                    // filter above. The depth falls to 0 when the effective draw order minus 0.01
                    // is not positive. For example, 0.005 gives -0.005 and so depth 0, while 0.3
                    // keeps 0.3.
                    CTMain.SpriteBatch.Draw(texPowerupBubble, lObject.Position, null, CTHUD.cWhite, 0, lObject.Origin, 1, lObject.SpriteEffects, (((lObject.DrawOrder + lObject.DrawOrderModifier - 0.01f) > 0) ? lObject.DrawOrder + lObject.DrawOrderModifier : 0));
                }
                
            }            
            #endregion

            CTMain.SpriteBatch.End();

            // Emitters at sortParticleFX are drawn last, in submission order, over everything else
            // drawn in this call.
            CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendStateNonPre);
            for (int i = 0; i < CTMain.ParticleManager.ActiveEmitters; i++)
            {
                if (CTMain.ParticleManager.ParticleEmitterList[i].pDrawSorting == sortParticleFX)
                {
                    for (int i2 = 0; i2 < CTMain.ParticleManager.ParticleEmitterList[i].TotalParticles; i2++)
                    {
                        CTMain.SpriteBatch.Draw(CTMain.ParticleManager.ParticleEmitterList[i].Texture, CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Position,
                                                 null, CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Color,
                                                 CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Rotation, CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Origin,
                                                 CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Scale, SpriteEffects.None,
                                                 CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].ParentEmitter.pDrawSorting + CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].UniqueSort);

                        if (CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Texture == texSmokePart01a)
                        {
                            // Draw our smoke texture on the smoke particle.
                            CTMain.SpriteBatch.Draw(texSmokePart01b, CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Position,
                                     null, CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Color,
                                     CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Rotation, CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Origin,
                                     CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].Scale, SpriteEffects.None,
                                     CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].ParentEmitter.pDrawSorting + 0.1f + CTMain.ParticleManager.ParticleEmitterList[i].ParticleList[i2].UniqueSort);
                        }

                    }
                }
            }
            CTMain.SpriteBatch.End();

            #endregion

        }

        /// <summary>
        /// Turns the solid-object light mask into the final light map in three steps, each into its
        /// own target. First a Gaussian blur, then a normal map built by fxNormalMap from the
        /// blurred mask, then a GlobalLight pass through fxLighting using the style's global light.
        /// texLight_Mask is reassigned after each step, ending at rtLightCompile, and
        /// rtFinalComposite is left bound.
        /// </summary>
        public void CreateLightOverlay()
        {
            // Kernel and offsets are recomputed on each call, the offsets from the current
            // viewport size.
            gaussianBlur.ComputeKernel(16, 2.0f);
            gaussianBlur.ComputeOffsets(graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height);

            // The blur uses rtGb1 and rtGb2 as its work targets. The texture it returns replaces
            // the unblurred mask.
            texLight_Mask = gaussianBlur.PerformGaussianBlur(texLight_Mask, rtGb1, rtGb2, CTMain.SpriteBatch);

            graphicsDevice.SetRenderTarget(rtLightMaskNormal);

            CTMain.SpriteBatch.Begin(SpriteSortMode.Immediate, Microsoft.Xna.Framework.Graphics.BlendState.Opaque);

            // The normal-map shader gets the viewport size in pixels.
            fxNormalMap.Parameters["Width"].SetValue(graphicsDevice.Viewport.Width);
            fxNormalMap.Parameters["Height"].SetValue(graphicsDevice.Viewport.Height);

            fxNormalMap.CurrentTechnique = fxNormalMap.Techniques["NormalMap"];
            fxNormalMap.CurrentTechnique.Passes[0].Apply();
            CTMain.SpriteBatch.End();

            // Opaque blending writes the shader output over rtLightMaskNormal without mixing with
            // what was there.
            CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.Opaque, null, null, null, fxNormalMap);
            CTMain.SpriteBatch.Draw(texLight_Mask, vecZero, CTHUD.cWhite);
            CTMain.SpriteBatch.End();

            graphicsDevice.SetRenderTarget(rtFinalComposite);
            // Binding rtFinalComposite frees rtLightMaskNormal so the lighting pass can sample it.
            texLight_Mask = rtLightMaskNormal;

            #region Global Light
            // lgDebug is the fallback. Styles other than Debug, Storm and Autumn light with it and
            // leave FadeAmount and MinLight at whatever values fxLighting last held.
            LightGlobal gl = lgDebug;

            if (LevelCurrent.LevelStyle == LevelStyle.Debug)
            {
                gl = lgDebug;
                fxLighting.Parameters["FadeAmount"].SetValue(0.5f);
                fxLighting.Parameters["MinLight"].SetValue(0.25f);
            }
            else if (LevelCurrent.LevelStyle == LevelStyle.Storm)
            {
                // Storm differs from the other two branches only in light values and a FadeAmount
                // of 0.65 instead of 0.5.
                gl = lgStorm;
                fxLighting.Parameters["FadeAmount"].SetValue(0.65f);
                fxLighting.Parameters["MinLight"].SetValue(0.25f);
            }
            else if (LevelCurrent.LevelStyle == LevelStyle.Autumn)
            {
                gl = lgAutumn;
                fxLighting.Parameters["FadeAmount"].SetValue(0.5f);
                fxLighting.Parameters["MinLight"].SetValue(0.25f);
            }

            graphicsDevice.SetRenderTarget(rtLightCompile);
            graphicsDevice.Clear(CTHUD.cBlue);

            // Texture slot 10 carries the second solid-object mask for the GlobalLight shader,
            // alongside the normal map drawn below.
            graphicsDevice.Textures[10] = texLight_MaskBackup;
            
            // Light direction and colours come from the chosen LightGlobal.
            fxLighting.Parameters["Direction"].SetValue(gl.Direction);
            fxLighting.Parameters["Ambient"].SetValue(gl.Ambient);
            fxLighting.Parameters["Diffuse"].SetValue(gl.Diffuse);
            
            fxLighting.CurrentTechnique = fxLighting.Techniques["GlobalLight"];
            fxLighting.CurrentTechnique.Passes[0].Apply();

            CTMain.SpriteBatch.Begin(SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.Opaque, null, null, null, fxLighting);

            CTMain.SpriteBatch.Draw(texLight_Mask, vecZero, CTHUD.cWhite);

            CTMain.SpriteBatch.End();

            // Unbinding rtLightCompile lets Draw's full pass sample it. It stays as texLight_Mask
            // until something sets that field to null.
            graphicsDevice.SetRenderTarget(rtFinalComposite);

            texLight_Mask = rtLightCompile;

            #endregion
        }

        /// <summary>
        /// Detaches the current level from its subscriptions: first the ruleset, by level name,
        /// then every object in ListAllObjects. It does nothing when no level is loaded, and it
        /// clears neither the object list nor LevelCurrent.
        /// </summary>
        public static void JunkExistingLevelItems()
        {
            if (LevelCurrent != null)
            {
                LevelCurrent.Ruleset.Unsubscribe(LevelCurrent.Name);

                foreach (LevelObject lObject in LevelCurrent.ListAllObjects)
                {
                    lObject.Unsubcribe();
                }
            }
        }
    }
}

/*
 * Prepares everything the in-game component draws with, once, when content loads. It allocates
 * render targets sized to the current viewport plus small 256x128 and 256x256 targets, and builds
 * the blur helpers and a custom blend state. It also sets up off-screen boundary rectangles and
 * loads effects and textures. Then it creates the HUD messages, lays them out and registers them
 * with CTHUD, and writes pixel-space projection matrices into the effects. Order matters in
 * places: texts are measured before their button prefixes are added, and effects must be loaded
 * before their parameters are set.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace CuteThingsDyingViolently
{
    public partial class CTIngame : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Every resource here is created unconditionally, so a second call replaces the existing
        /// objects. ColorList is the only collection that is reset first.
        /// </summary>
        protected override void LoadContent()
        {
            // Full-screen targets take the viewport size at the moment of this call and nothing
            // here recreates them, so a later resolution change leaves them at the old size. Most
            // use Depth24Stencil8, which gives them a stencil buffer; the Depth16 ones have depth
            // only.
            rtBloodDecals = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtBloodEmboss = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtMask = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtDecals = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth16);
            rtFinalComposite = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtFinalCompositeNoAlpha = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtFinalFX = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtLightMaskOriginal = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtLightMaskEditable = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtLightMaskNormal = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth16);
            rtLightCompile = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth16);
            rtFireHeat = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth16);
            // The 256x128 selection target holds two 128x128 frames side by side, addressed by
            // rectPhysSelectFrame below.
            rtPhysSelect = new RenderTarget2D(graphicsDevice, 256, 128, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtPhysSelectFinal = new RenderTarget2D(graphicsDevice, 256, 128, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            // Frame 0 covers x 0 to 127 and frame 1 covers x 128 to 255, together filling the
            // 256-wide target exactly.
            rectPhysSelectFrame[0] = new Rectangle(0, 0, 128, 128);
            rectPhysSelectFrame[1] = new Rectangle(128, 0, 128, 128);
            // rectPhysSelectFrame, rtPhysSelection, rtPhysSelectionFinal, rtGbSelection1/2 and
            // TargetAimList are not allocated here. They must already exist with at least two
            // slots, or these index writes throw.
            rtPhysSelection[0] = new RenderTarget2D(graphicsDevice, 256, 256, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtPhysSelection[1] = new RenderTarget2D(graphicsDevice, 256, 256, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtPhysSelectionFinal[0] = new RenderTarget2D(graphicsDevice, 256, 256, false, SurfaceFormat.Color, DepthFormat.Depth16);
            rtPhysSelectionFinal[1] = new RenderTarget2D(graphicsDevice, 256, 256, false, SurfaceFormat.Color, DepthFormat.Depth16);
            rtGb1 = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth16);
            rtGb2 = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth16);
            rtGbSelection1[0] = new RenderTarget2D(graphicsDevice, 256, 128, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtGbSelection1[1] = new RenderTarget2D(graphicsDevice, 256, 128, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtGbSelection2[0] = new RenderTarget2D(graphicsDevice, 256, 128, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rtGbSelection2[1] = new RenderTarget2D(graphicsDevice, 256, 128, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            // Two separate blur helpers are built, differing only in the boolean passed to the
            // constructor.
            gaussianBlur = new GaussianBlur(Game, false);
            gaussianBlur8 = new GaussianBlur(Game, true);
            // Color blending works out to src + dst * (1 - src), which only lightens the
            // destination. For example, src 0.5 over dst 0.5 gives 0.5 + 0.5 * 0.5 = 0.75. Alpha
            // works out to srcA * dstA + dstA * (1 - srcA), so with dstA = 1 the result stays 1
            // whatever srcA is.
            BlendStateDecals = new BlendState();
            BlendStateDecals.ColorSourceBlend = Blend.One;
            BlendStateDecals.AlphaSourceBlend = Blend.DestinationAlpha;
            BlendStateDecals.ColorDestinationBlend = Blend.InverseSourceColor;
            BlendStateDecals.AlphaDestinationBlend = Blend.InverseSourceAlpha;
            // All four rectangles lie outside the visible viewport. Left ends at x = -64, a 64 px
            // gap from the screen edge. Right starts 64 px past the right edge. Down starts 128 px
            // below the bottom and spans from -64 to width + 64. Up ends exactly at y = 0 and
            // spans x from -1024 to width. At 1280x720, Right covers x 1344 to 1856 and Down
            // covers y 848 to 1872.
            BoundLeft = new Rectangle(-576, 0, 512, 2048);
            BoundRight = new Rectangle(graphicsDevice.Viewport.Width + 64, 0, 512, 2048);
            BoundDown = new Rectangle(-64, graphicsDevice.Viewport.Height + 128, graphicsDevice.Viewport.Width + 128, 1024);
            BoundUp = new Rectangle(-1024, -1024, graphicsDevice.Viewport.Width + 1024, 1024);
            // Both aim lists start empty; slots 0 and 1 must be filled before anything reads them.
            TargetAimList[0] = new List<Vector2>();
            TargetAimList[1] = new List<Vector2>();
            // Asset paths are relative to the content root, and a missing asset throws during
            // loading. The MatrixTransform parameters near the end of this method depend on these
            // effects already being loaded.
            fxSceneMask = Content.Load<Effect>("Effects\\SceneMask");
            fxDecal = Content.Load<Effect>("Effects\\Decal");
            fxSelection = Content.Load<Effect>("Effects\\Selection");
            fxBlur = Content.Load<Effect>("Effects\\Blur");
            fxNormalMap = Content.Load<Effect>("Effects\\Normalmap");
            fxLighting = Content.Load<Effect>("Effects\\Lighting");
            fxGaussianBlur = Content.Load<Effect>("Effects\\GaussianBlur");
            fxHeat = Content.Load<Effect>("Effects\\Heat");
            fxBubble = Content.Load<Effect>("Effects\\Bubble");
            fxBloodDecals = Content.Load<Effect>("Effects\\BloodDecals");
            fxZapper = Content.Load<Effect>("Effects\\Zapper");
            texButtonLightOverlay = Content.Load<Texture2D>("Textures\\tdDebug\\buttonLightOverlay");
            texPowerupSlot = Content.Load<Texture2D>("Textures\\powerupSlot");
            texPowerupBubble = Content.Load<Texture2D>("Textures\\FX\\powerUpBubble");
            texLightCircle256 = Content.Load<Texture2D>("Textures\\Light\\light_circle256");
            texLightCircle512 = Content.Load<Texture2D>("Textures\\Light\\light_circle512");
            texBomb = Content.Load<Texture2D>("Textures\\tdDebug\\bombBoss");
            texFXbubble = Content.Load<Texture2D>("Textures\\FX\\bubble");
            texFXbubbleEffect = Content.Load<Texture2D>("Textures\\FX\\bubbleEffect");
            texFXstar = Content.Load<Texture2D>("Textures\\FX\\star");
            texBloodPart01 = Content.Load<Texture2D>("Textures\\FX\\bloodPart01");
            texBloodPart02 = Content.Load<Texture2D>("Textures\\FX\\bloodPart02");
            texBloodSpray01 = Content.Load<Texture2D>("Textures\\FX\\bloodSpray01");
            texBonePart01 = Content.Load<Texture2D>("Textures\\FX\\bonePart01");
            texOilPart01 = Content.Load<Texture2D>("Textures\\FX\\oilPart01");
            texSparkPart01 = Content.Load<Texture2D>("Textures\\FX\\sparkPart01");
            texFirePart01 = Content.Load<Texture2D>("Textures\\FX\\firePart01");
            // The fire texture is also stored in CTMain's shared texDebug table at index 41, so
            // that table needs more than 41 entries. Both references point at the same texture
            // object.
            CTMain.texDebug[41] = texFirePart01;
            texSmokePartLg = Content.Load<Texture2D>("Textures\\FX\\smokePartLg");
            texSmokePartSm = Content.Load<Texture2D>("Textures\\FX\\smokePartSm");
            texSmokePart01a = Content.Load<Texture2D>("Textures\\FX\\smokePart01a");
            texSmokePart01b = Content.Load<Texture2D>("Textures\\FX\\smokePart01b");
            texWindPart01 = Content.Load<Texture2D>("Textures\\FX\\windPart01");
            texWindPart02 = Content.Load<Texture2D>("Textures\\FX\\windPart02");
            texCritterPart01 = Content.Load<Texture2D>("Textures\\FX\\critterHalfPart01");
            texCritterPart02 = Content.Load<Texture2D>("Textures\\FX\\critterPart01");
            texRainPart01 = Content.Load<Texture2D>("Textures\\FX\\rain01");
            texMachinePart01 = Content.Load<Texture2D>("Textures\\FX\\machinePart01");
            texMachinePart02 = Content.Load<Texture2D>("Textures\\FX\\machinePart02");
            texGravityPart01 = Content.Load<Texture2D>("Textures\\FX\\gravityPart01");
            texPowerupPart01 = Content.Load<Texture2D>("Textures\\FX\\powerupPart01");
            texWaterPart01 = Content.Load<Texture2D>("Textures\\FX\\waterPart01");
            texBullseyePart01 = Content.Load<Texture2D>("Textures\\FX\\bullseyePart");
            texSnowPart01 = Content.Load<Texture2D>("Textures\\FX\\snowPart01");
            texLeafPart01 = Content.Load<Texture2D>("Textures\\FX\\leafPart01");
            texLeafPart02 = Content.Load<Texture2D>("Textures\\FX\\leafPart02");
            texBloodBackground = Content.Load<Texture2D>("Textures\\FX\\bloodBackground");
            texBloodSpatter01 = Content.Load<Texture2D>("Textures\\FX\\bloodSpatter01");
            texBloodSpatter02 = Content.Load<Texture2D>("Textures\\FX\\bloodSpatter02");
            texBloodSpatter03 = Content.Load<Texture2D>("Textures\\FX\\bloodSpatter03");
            texBloodSpatter04 = Content.Load<Texture2D>("Textures\\FX\\bloodSpatter04");
            texOilSpatter01 = Content.Load<Texture2D>("Textures\\FX\\oilSpatter01");
            texCharMark01 = Content.Load<Texture2D>("Textures\\FX\\charMark01");
            texWaterSpatter01 = Content.Load<Texture2D>("Textures\\FX\\waterSplat01");
            texWaterSpray01 = Content.Load<Texture2D>("Textures\\FX\\waterSpray01");
            texLaserImpact01 = Content.Load<Texture2D>("Textures\\FX\\laserImpact");
            texGravityImpact01 = Content.Load<Texture2D>("Textures\\FX\\gravityImpact");
            texColoredBlockPop = Content.Load<Texture2D>("Textures\\FX\\coloredBlockPop");
            texExplosionFlash = Content.Load<Texture2D>("Textures\\FX\\explosionFlash");
            texFire = Content.Load<Texture2D>("Textures\\FX\\firetest3");
            texHeat = Content.Load<Texture2D>("Textures\\FX\\heatDistortion02");
            texElectricity = Content.Load<Texture2D>("Textures\\FX\\electricity");
            texShockwave = Content.Load<Texture2D>("Textures\\FX\\shockwave");
            // Same sharing as above, at index 43 for the shockwave texture.
            CTMain.texDebug[43] = texShockwave;
            texShockwaveFX = Content.Load<Texture2D>("Textures\\FX\\shockwaveFX");
            texSplash01 = Content.Load<Texture2D>("Textures\\FX\\waterSplash01");
            texSplash01Normal = Content.Load<Texture2D>("Textures\\FX\\waterSplashNormal01");
            texBossShieldSpectrum = Content.Load<Texture2D>("Textures\\FX\\bossShieldSpectrum");
            texElevatorMask = Content.Load<Texture2D>("Textures\\tdDebug\\elevatorMask");
            texTarget = Content.Load<Texture2D>("Textures\\target");
            texTargetFillBar = Content.Load<Texture2D>("Textures\\bbox");
            texTargetFillRed = Content.Load<Texture2D>("Textures\\targetFillRed");
            texTargetArrow = Content.Load<Texture2D>("Textures\\targetArrow");
            texTargetFillColor = Content.Load<Texture2D>("Textures\\targetFillColor");
            texPreviewArrow = Content.Load<Texture2D>("Textures\\HUD\\previewArrow");
            texPreviewDot = Content.Load<Texture2D>("Textures\\HUD\\previewDot");
            texDebugVert = Content.Load<Texture2D>("Textures\\debugVert");
            // Clearing first keeps a repeated LoadContent from duplicating entries. Afterwards the
            // list holds exactly ten colors, index 0 White through index 9 DarkGray, in the order
            // added.
            ColorList.Clear();
            ColorList.Add(Color.White);
            ColorList.Add(Color.Red);
            ColorList.Add(Color.Orange);
            ColorList.Add(Color.Yellow);
            ColorList.Add(Color.LimeGreen);
            ColorList.Add(Color.Blue);
            ColorList.Add(Color.Purple);
            ColorList.Add(Color.Pink);
            ColorList.Add(Color.Brown);
            ColorList.Add(Color.DarkGray);
            // Messages built with HorizontalPosition and VerticalPosition get their placement from
            // those anchors. The ones built with Vector2.Zero are positioned by hand below.
            msgEndLevel = new Message("[AB] End the level", CTMain.Font24, CTHUD.cWhite, 0.0f, HorizontalPosition.Center, VerticalPosition.Bottom);
            msgEndLevel.AddOutline(1, CTHUD.cBlack);
            msgEverythingDied = new Message("Oh noes! Everything died.", CTMain.Font48, CTHUD.cWhite, 3.0f, HorizontalPosition.Center, VerticalPosition.Center);
            msgEverythingDied.AddOutline(2, CTHUD.cBlack);
            msgReadMessage = new Message("[AB] Read this message", CTMain.Font24, CTHUD.cWhite, 0.0f, HorizontalPosition.Center, VerticalPosition.Bottom);
            msgReadMessage.AddOutline(1, CTHUD.cBlack);
            mboxPause = new MessageBox("Excuse me, valued player! It has come to our attention that you have PAUSED the game, thereby allowing you to pursue a variety of sexy game and/or life choices:", CTMain.Font48, MessageBoxPrompt.Paused, 640, 480);
            msgResetLevel = new Message("Confirming admission of failure...", CTMain.Font36, CTHUD.cWhite, 0.0f, HorizontalPosition.Center, VerticalPosition.Center);
            msgResetLevel.AddOutline(2, CTHUD.cBlack);
            // These two start at the origin because their Position is computed from
            // msgEverythingDied's layout in the next lines.
            msgFailureRestart = new Message("Retry! Because I'm a winner.", CTMain.Font24, CTHUD.cWhite, 0.0f, Vector2.Zero);
            msgFailureQuit = new Message("Quit! Because that's what quitters do.", CTMain.Font24, CTHUD.cWhite, 0.0f, Vector2.Zero);
            // The options stack under the heading. Restart sits 32 px below the heading's measured
            // text height, and Quit sits 16 px below Restart's height. This reads
            // msgEverythingDied.Position right after construction, so it takes whatever position
            // the constructor assigned.
            msgFailureRestart.Position.Y = msgEverythingDied.Position.Y + msgEverythingDied.Font.MeasureString(msgEverythingDied.Text).Y + 32.0f;
            msgFailureQuit.Position.Y = msgFailureRestart.Position.Y + msgFailureRestart.Font.MeasureString(msgFailureRestart.Text).Y + 16.0f;
            // Quit is centered on the title-safe area by its own width and then nudged 16 px left.
            // For example, a center of 640 and a text width of 600 give X = 640 - 300 - 16 = 324.
            // Restart copies that X so both lines share a left edge.
            msgFailureQuit.Position.X = CTMain.TITLESAFEAREA.Center.X - msgFailureQuit.Font.MeasureString(msgFailureQuit.Text).X / 2.0f - 16;
            msgFailureRestart.Position.X = msgFailureQuit.Position.X;
            msgFailureQuit.AddOutline(1, CTHUD.cBlack);
            msgFailureRestart.AddOutline(1, CTHUD.cBlack);
            msgSpecialComplete = new Message("Special level complete!", CTMain.Font48, CTHUD.cWhite, 0.0f, HorizontalPosition.Center, VerticalPosition.Center);
            msgSpecialRetry = new Message("I can do better! Let me at 'em!", CTMain.Font24, CTHUD.cWhite, 0.0f, Vector2.Zero);
            msgSpecialQuit = new Message("I must quit, to avoid the dreaded onset of ennui.", CTMain.Font24, CTHUD.cWhite, 0.0f, Vector2.Zero);
            // Same stacking as the failure options: 32 px under the heading, then 16 px between
            // the two choices.
            msgSpecialRetry.Position.Y = msgSpecialComplete.Position.Y + msgSpecialComplete.Font.MeasureString(msgSpecialComplete.Text).Y + 32.0f;
            msgSpecialQuit.Position.Y = msgSpecialRetry.Position.Y + msgSpecialRetry.Font.MeasureString(msgSpecialRetry.Text).Y + 16.0f;
            // Centering again uses the Quit line's width, so a longer Retry text would not shift
            // the shared left edge.
            msgSpecialQuit.Position.X = CTMain.TITLESAFEAREA.Center.X - msgSpecialQuit.Font.MeasureString(msgSpecialQuit.Text).X / 2.0f - 16;
            msgSpecialRetry.Position.X = msgSpecialQuit.Position.X;
            msgSpecialComplete.AddOutline(2, CTHUD.cBlack);
            msgSpecialQuit.AddOutline(1, CTHUD.cBlack);
            msgSpecialRetry.AddOutline(1, CTHUD.cBlack);
            // The button prefixes are added only after all measuring above. The computed positions
            // are therefore based on the text without "[AB] " or "[BB] ", and moving these lines
            // earlier would change every derived X and Y.
            msgFailureQuit.Text = "[BB] " + msgFailureQuit.Text;
            msgFailureRestart.Text = "[AB] " + msgFailureRestart.Text;
            msgSpecialRetry.Text = "[AB] " + msgSpecialRetry.Text;
            msgSpecialQuit.Text = "[BB] " + msgSpecialQuit.Text;
            // The sensitivity messages are not constructed here, so they must already exist before
            // this method runs or these calls throw.
            msgSensitivity0.AddOutline(2, CTHUD.cBlack);
            msgSensitivity1.AddOutline(2, CTHUD.cBlack);
            msgSensitivity2.AddOutline(2, CTHUD.cBlack);
            // Each message is handed to CTHUD once here. Calling LoadContent again would register
            // the newly created objects in addition to any registered earlier.
            CTHUD.AddMessage(msgEndLevel);
            CTHUD.AddMessage(msgEverythingDied);
            CTHUD.AddMessage(msgReadMessage);
            CTHUD.AddMessage(msgResetLevel);
            CTHUD.AddMessage(msgFailureRestart);
            CTHUD.AddMessage(msgFailureQuit);
            CTHUD.AddMessage(msgSensitivity0);
            CTHUD.AddMessage(msgSensitivity1);
            CTHUD.AddMessage(msgSensitivity2);
            CTHUD.AddMessage(msgSpecialComplete);
            CTHUD.AddMessage(msgSpecialQuit);
            CTHUD.AddMessage(msgSpecialRetry);
            int i;
            // Every input entry of the pause box gets its buttons attached, and the loop bound
            // follows the array length, so any number of inputs is covered.
            for (i = 0; i < mboxPause.Input.Length; i++)
            {
                mboxPause.Input[i].AddButtons();
            }
            Matrix mProjection, mProjection256to128;
            // Maps pixel coordinates to clip space: x from 0 to width becomes -1 to 1, and y runs
            // from 0 at the top to height at the bottom, flipping the axis so y grows downward.
            // Depth is limited to 0 to 1.
            mProjection = Matrix.CreateOrthographicOffCenter(0, (float)CTMain.graphics.GraphicsDevice.Viewport.Width, (float)CTMain.graphics.GraphicsDevice.Viewport.Height, 0, 0, 1);
            // A second projection for the 256x128 selection targets, so shaders drawing into them
            // work in that target's pixel units.
            mProjection256to128 = Matrix.CreateOrthographicOffCenter(0, 256, 128, 0, 0, 1);
            // Offset by half a pixel.
            Matrix mOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
            // With XNA's row-vector convention, mOffset * mProjection applies the half-pixel shift
            // first and then the projection. For example, pixel (0, 0) becomes (-0.5, -0.5) before
            // it is mapped to clip space.
            fxBlur.Parameters["MatrixTransform"].SetValue(mOffset * mProjection);
            fxBubble.Parameters["MatrixTransform"].SetValue(mOffset * mProjection);
            fxDecal.Parameters["MatrixTransform"].SetValue(mOffset * mProjection);
            fxHeat.Parameters["MatrixTransform"].SetValue(mOffset * mProjection);
            fxLighting.Parameters["MatrixTransform"].SetValue(mOffset * mProjection);
            fxNormalMap.Parameters["MatrixTransform"].SetValue(mOffset * mProjection);
            fxSceneMask.Parameters["MatrixTransform"].SetValue(mOffset * mProjection);
            // fxSelection alone gets the 256x128 projection, which matches the size of
            // rtPhysSelect and the rtGbSelection targets it would draw into. fxGaussianBlur
            // receives no matrix here.
            fxSelection.Parameters["MatrixTransform"].SetValue(mOffset * mProjection256to128);
            fxBloodDecals.Parameters["MatrixTransform"].SetValue(mOffset * mProjection);
            fxZapper.Parameters["MatrixTransform"].SetValue(mOffset * mProjection);
            // The title-safe center is stored as floats; its integer coordinates carry over
            // unchanged, for example (640, 360).
            vecCenterScreen.X = CTMain.TITLESAFEAREA.Center.X;
            vecCenterScreen.Y = CTMain.TITLESAFEAREA.Center.Y;
            // The base call comes last, after all of this component's own resources are in place.
            base.LoadContent();
        }
    }
}

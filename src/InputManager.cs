/*
 * Tracks keyboard, mouse and two gamepads for new presses by comparing current states with the
 * copies kept from the previous frame. The component's Update toggles the title-safe overlay and
 * records trial status, then copies every current state into its Old field. Input checks must
 * therefore run before that copy in each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace CuteThingsDyingViolently
{
    public class InputManager : GameComponent
    {
        #region Initialize and Update
        public InputManager(Game game) : base(game)
        {

        }
        public override void Update(GameTime gameTime)
        {
            if (
                ((CTMain.KeyState.IsKeyDown(Keys.F10) &&
                !CTMain.OldKeyState.IsKeyDown(Keys.F10)))
               )
            {
                // A toggle only fires on the frame F10 goes down, because the key must also be up
                // in the previous state.
                CTHUD.ShowTitleSafeArea = !CTHUD.ShowTitleSafeArea;
            }
            CTMainMenu.TrialModeStatus = Guide.IsTrialMode;
            // The current states become next frame's "old" states, so a held key or button is not
            // seen as a new press again.
            CTMain.OldKeyState = CTMain.KeyState;
            CTMain.OldPadState = CTMain.PadState;
            CTMain.OldPadState2 = CTMain.PadState2;
            CTMain.OldMouseState = CTMain.MouseState;
            CTHUD.OldState = CTMain.GameState;
            base.Update(gameTime);
        }
        #endregion
        #region Static Methods
        public static bool RecentChange = false;
        /// <summary>
        /// Call after consuming a press mid-frame. Copying the states now makes later CheckButtons
        /// calls in the same frame see no new press.
        /// </summary>
        public static void StoreInputStates()
        {
            RecentChange = true;
            CTMain.OldKeyState = CTMain.KeyState;
            CTMain.OldPadState = CTMain.PadState;
            CTMain.OldPadState2 = CTMain.PadState2;
            CTMain.OldMouseState = CTMain.MouseState;
        }
        /// <summary>
        /// A zero vector is replaced with (0, -1); any other vector passes through unchanged.
        /// </summary>
        public static void CorrectVelocityInput(ref Vector2 velocity)
        {
            if (velocity.X == 0 && velocity.Y == 0)
            {
                velocity.X = 0;
                velocity.Y = -1;
            }
        }
        /// <summary>
        /// Shared scratch flags, reset at the start of every CheckButtons call.
        /// </summary>
        static bool inputCheckP1 = false;
        static bool inputCheckP2 = false;
        /// <summary>
        /// Returns true only for a button that went down this frame. One and Two test a single pad,
        /// OneOrTwo accepts either, and OneAndTwo needs both pads pressed on the same frame. For
        /// example, a press on pad two alone with One gives false.
        /// </summary>
        public static bool CheckButtons(Buttons button, PlayerCheck players)
        {
            inputCheckP1 = false;
            inputCheckP2 = false;
            if (
                CTMain.PadState.IsButtonDown(button) &&
                !CTMain.OldPadState.IsButtonDown(button))
            {
                inputCheckP1 = true;
            }
            if (
                CTMain.PadState2.IsButtonDown(button) &&
                !CTMain.OldPadState2.IsButtonDown(button))
            {
                inputCheckP2 = true;
            }
            if (inputCheckP1)
            {
                if (players == PlayerCheck.One ||
                    players == PlayerCheck.OneOrTwo)
                {
                    return true;
                }
            }
            if (inputCheckP2)
            {
                if (players == PlayerCheck.Two ||
                    players == PlayerCheck.OneOrTwo)
                {
                    return true;
                }
            }
            if (inputCheckP1 && inputCheckP2)
            {
                if (players == PlayerCheck.OneAndTwo)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}

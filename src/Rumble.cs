/*
 * Drives gamepad vibration as a linear fade from starting to ending motor strengths over a
 * duration. Vibrate only records the settings and restarts the timer, and Update must run every
 * frame to apply them. When no vibration is active, Update sends zero to player one, and to player
 * two under the multiplayer condition.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    public static class Rumble
    {
        private static float Timer = 0f;
        private static float TimerThreshold = 0f;
        private static bool IsVibrating = false;

        /// <summary>
        /// These hold the start, end and current low- and high-frequency motor strengths.
        /// </summary>
        private static float LFs, HFs, LFe, HFe, LF, HF;

        public static void Vibrate(float Duration, float LFstartValue, float HFstartValue, float LFendValue, float HFendValue)
        {
            Timer = 0f;
            TimerThreshold = Duration;
            LFs = LFstartValue;
            HFs = HFstartValue;
            LFe = LFendValue;
            HFe = HFendValue;
            IsVibrating = true;
        }

        public static void Update(GameTime gameTime)
        {
            if (IsVibrating)
            {
                Timer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                // On expiry the threshold is zeroed, so this frame applies the end values and the
                // next Update sends zero.
                if (Timer >= TimerThreshold)
                {
                    Timer = 0f;
                    TimerThreshold = 0f;
                    IsVibrating = false;
                }
                if (TimerThreshold > 0f)
                {
                    // This is a linear blend; with a duration of 400 and a timer of 100, start 1
                    // and end 0, the motor runs at 0.75.
                    LF = (LFs * ((TimerThreshold - Timer) / TimerThreshold) + (LFe * (Timer / TimerThreshold)));
                    HF = (HFs * ((TimerThreshold - Timer) / TimerThreshold) + (HFe * (Timer / TimerThreshold)));
                }
                else
                {
                    LF = LFe;
                    HF = HFe;
                }
                GamePad.SetVibration(CTMain.IndexP1, LF, HF); // Player two only vibrates when active in a multiplayer level
                if (CTMain.Player2Active && CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.RulesetType == RulesetType.Multiplayer)
                {
                    GamePad.SetVibration(CTMain.IndexP2, LF, HF);
                }
            }
            else
            {
                GamePad.SetVibration(CTMain.IndexP1, 0, 0);
                if (CTMain.Player2Active && CTIngame.LevelCurrent != null && CTIngame.LevelCurrent.RulesetType == RulesetType.Multiplayer)
                {
                    GamePad.SetVibration(CTMain.IndexP2, 0, 0);
                }
            }
        }
    }
}

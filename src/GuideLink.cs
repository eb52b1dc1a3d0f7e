/*
 * Static platform queries answered with fixed values: the guide is never visible, purchasing is
 * never available, ShowMarketplace does nothing, every player counts as signed in, and the game
 * controls music.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CuteThingsDyingViolently
{
    public static class GuideLink
    {
        /// <summary>
        /// Both IsDemo and IsTrialMode read this one field, but only IsTrialMode can set it.
        /// </summary>
        static bool isDemo = false;

        public static bool GuideIsVisible
        {
            get
            {
                return false;
            }
        }

	
        public static bool IsDemo
        {
            get
            {
                return isDemo;
            }
        }
	

        public static bool IsTrialMode
        {
            get
            {
                return isDemo;

            }
            set
            {
                isDemo = value;
            }
        }

	

        public static bool GameControlsMusic
        {
            get
            {                return true;
            }
        }

        public static bool CanPurchase(PlayerIndex p)
        {
            return false;
        }

        public static void ShowMarketplace(PlayerIndex p)
        {
        }

        public static bool IsSignedInGamer(PlayerIndex p)
        {
            return true;
        }
    }
}

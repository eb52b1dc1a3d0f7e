/*
 * Opens web pages through Process.Start, which hands the address to the system's default handler,
 * and picks the buying page from CTMain.GameType. Before launching it switches the game out of
 * fullscreen.
 */
using System.Diagnostics;

namespace CuteThingsDyingViolently
{
    public static class PCOperations
    {
        public static void OpenWebpageForBuying()
        {
            string str = "http://www.studio.example/games/cute-things-dying-violently/";
            // Each listed store build replaces the default page, and any other game type keeps the
            // default.
            if (CTMain.GameType == GameType.PC_IndieCity) str = "http://store.indiecity.com/game/CTDV";
            else if (CTMain.GameType == GameType.PC_Desura) str = "http://www.desura.com/games/ctdv";
            else if (CTMain.GameType == GameType.PC_Indievania) str = "http://www.indievania.com/games/cute-things-dying-violently";

            // ApplyChanges makes the switch to windowed mode take effect before the external
            // process starts.
            if (CTMain.graphics.IsFullScreen && str != "")
            {
                CTMain.graphics.IsFullScreen = false;
                CTMain.graphics.ApplyChanges();
            }
            if (str != "")
                System.Diagnostics.Process.Start(str);
        }

        public static void OpenWebpage(string str)
        {
            if (CTMain.graphics.IsFullScreen && str != "")
            {
                CTMain.graphics.IsFullScreen = false;
                CTMain.graphics.ApplyChanges();
            }
            // An empty string opens nothing and leaves the display mode unchanged.
            if (str != "")
                System.Diagnostics.Process.Start(str);
        }

        /// <summary>
        /// Empty body; the argument is ignored.
        /// </summary>
        public static void TestAchievementRetrieval(long l)
        {
        }
    }
}

/*
 * Holds the player's settings, scores and one-time notice flags, which StorageHandler writes to
 * and reads from playerinfo.sav with XmlSerializer. The field initializers are also what a player
 * gets when that file is missing or unreadable, because LoadPlayerInfo then returns a new
 * instance.
 */
using System.Collections.Generic;

namespace CuteThingsDyingViolently
{
    public class PlayerStoredInfo
    {
        public int Invert = 0;
        /// <summary>
        /// SavePlayerProgress replaces this with CTMain.PlayerBestResults just before each write,
        /// so changing only this list does not change what gets saved.
        /// </summary>
        public List<int> PlayerBestResults = new List<int>();
        public int VolumeSoundFX = 6;
        public int VolumeMusic = 4;
        public int VolumeVoice = 10;
        public int Profanity = 2;
        public int Special_FlayPigeonsScore = 0;
        public int Special_SawsSeconds = 0;
        public int Special_SawsTenths = 0;
        public int Special_MassacreScore = 0;
        public int Special_LaserScore = 0;
        public int Special_RainMinutes = 0;
        public int Special_RainSeconds = 0;
        public int Special_BossScore = 0;
        public List<string> SpecialScores = new List<string>();
        public bool DeathRumble = true;
        public bool Notice_LevelEditorFirstTime = false;
        public bool MP_ChangedSettings = false;
        /// <summary>
        /// A fresh instance has eight entries; a loaded file brings its own array in place of this
        /// one.
        /// </summary>
        public int[] MP_Powerups = new int[8];
        public bool[] SpecialUnlocked = new bool[6];
        public bool Notice_AchievemintFirstTime = false;
        //tells the player that they can check their achievemint-cards in the settings menu after getting their first achievemint

        public bool PatchNotice_AimingTools = false;
        public bool PatchNotice_AimingToolsFirstUseIngame = false;
    }
}

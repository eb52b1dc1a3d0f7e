/*
 * Manages the save storage device and every file the game reads or writes. Update runs the Guide's
 * device selector in small steps, one per call, and stores the chosen Device. The load and save
 * methods check that device, open a shared "CTDV" container on demand and read or write XML
 * through XmlSerializer. Campaign levels, special levels and the illegal-character list are
 * instead read straight from the Content folder. The Schedule methods run level loads and most
 * saves on thread-pool threads, guarded by busy flags. Most paths end in ResolveStorage, which
 * clears those flags and disposes the container, while failures are reported by setting
 * CTHUD.CurrentMessageBox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Static, so every field below is shared between the thread that calls Update and the
    /// thread-pool workers queued by the Schedule methods.
    /// </summary>
    public static class StorageHandler
    {
        #region Instance Fields

        //player profile
        public static string PlayerName;
        
        #endregion

        #region Properties and Fields

        // The StorageDevice returned from the StorageSelector.
        public static StorageDevice Device;

        // The container within the device that contains files.
        public static StorageContainer Container;

        // The signed in gamer.
        public static SignedInGamer tempGamer;

        /// <summary>
        /// Handle returned by BeginShowSelector; Update polls IsCompleted on it and later passes it
        /// to EndShowSelector, starting a new selector only when this is null or completed.
        /// </summary>
        public static IAsyncResult Result;

        /// <summary>
        /// Level handed from ScheduleSaveLevel to the SaveLevel worker; SaveLevel sets it back to
        /// null when the save finishes or the device checks fail.
        /// </summary>
        static Level levelToSave;
        public static List<string> levelListToSave;
        public static bool ProfileReady = false;

        /// <summary>
        /// Selector steps in the order Update walks them: AcquireStorage asks for the selector,
        /// AcquiringStorage is set while it is shown, and AcquisitionEnded is set once it
        /// completes.
        /// </summary>
        public static bool AcquireStorage = false;
        public static bool AcquiringStorage = false;
        /// <summary>
        /// Update reads the chosen device only while this is false, and both Update and
        /// ResolveStorage set it true, so anything that wants a fresh selection has to clear it
        /// first.
        /// </summary>
        public static bool StorageAcquired = false;
        public static bool AcquisitionEnded = false;

        /// <summary>
        /// True from the point a save has an open container and a path until its write finishes or
        /// fails.
        /// </summary>
        private static bool isSaving = false;
        /// <summary>
        /// One guard shared by all three ScheduleSave methods, so a pending progress save also
        /// blocks an options or level save, and the reverse. Requests made while it is set are
        /// dropped, not queued.
        /// </summary>
        private static bool saveInProcess = false;
        /// <summary>
        /// Same guard for ScheduleLoadLevel; cleared by RetrieveLevelSP and also by any
        /// ResolveStorage call.
        /// </summary>
        private static bool loadInProcess = false;

        public static bool SaveInProcess
        {
            get { return saveInProcess; }
        }

        public static bool IsSaving
        {
            get { return isSaving; }
        }

        /// <summary>
        /// Set by Update after it takes a device, so that step cannot run again until
        /// ResolveStorage clears this.
        /// </summary>
        public static bool IsLoading // Prevents a 'storage device detected' spam bug.
        {
            get;
            set;
        }

        //SP Only
        private static string levelToProcess = "";
        /// <summary>
        /// Result of the last LoadLevelSP run. On a missing device, container or file it holds a
        /// new empty Level rather than null.
        /// </summary>
        private static Level LevelRetrieved;
        /// <summary>
        /// LoadLevelSP sets this false when it starts and true only when it reaches its end. Its
        /// early returns leave it false, so a caller polling ReadyToRetrieveLevel keeps waiting in
        /// those cases.
        /// </summary>
        private static bool readyToRetrieveLevel;
        
        public static bool ReadyToRetrieveLevel
        {
            get { return readyToRetrieveLevel; }
        }

        public static bool DidntDetectStorage = false;
        public static bool TriedNewDetectStorage = false;

        #region Messageboxes (Save/Load)

        /// <summary>
        /// These boxes are built in static field initializers, which read CTMain.Font36, so that
        /// font has to be loaded before this class is first used.
        /// </summary>
        static MessageBox mboxFileCorrupted = new MessageBox("The file is corrupted and can't be loaded.", CTMain.Font36, MessageBoxPrompt.Okay, 640, 480);
        public static MessageBox mboxFileNotFound = new MessageBox("File not found, or was never saved to begin with.", CTMain.Font36, MessageBoxPrompt.Okay, 640, 480);
        public static MessageBox mboxDeviceNotDetected = new MessageBox("The file can't be saved or loaded because the Storage Device can't be detected. Go to the Options Menu to re-detect a Storage Device.", CTMain.Font36, MessageBoxPrompt.Okay, 640, 480);
        public static MessageBox mboxDeviceRemoved = new MessageBox("The file can't be saved or loaded because the Storage Device has been removed. Go to the Options Menu to re-detect a Storage Device.", CTMain.Font36, MessageBoxPrompt.Okay, 640, 480);
        static MessageBox mboxCantSL_Progress = new MessageBox("Saving and loading game progress has been disabled been you couldn't be bothered to sign in. Jeez.", CTMain.Font36, MessageBoxPrompt.Okay, 640, 480);
        static MessageBox mboxCantSL_Levels = new MessageBox("Saving and loading custom levels has been disabled been you couldn't be bothered to sign in. Jeez.", CTMain.Font36, MessageBoxPrompt.Okay, 640, 480);
        static MessageBox mboxCantSL_General = new MessageBox("Saving and loading has been disabled because you couldn't be bothered to sign in. Jeez.", CTMain.Font36, MessageBoxPrompt.Okay, 640, 480);
        public static MessageBox mboxCant_BuyGame = new MessageBox("You need to be signed into an Xbox Live-enabled profile to buy this game.", CTMain.Font36, MessageBoxPrompt.Okay, 640, 480);
        public static MessageBox mboxBuy_DisabledFeature = new MessageBox("This feature is disabled unless you buy the full game. Buy it, or else the suspense will surely kill you!", CTMain.Font36, MessageBoxPrompt.BuyAndCancel, 640, 480);
        public static MessageBox mboxLateStorageDetect = new MessageBox("You've successfully changed your Storage Device. If you have previously saved your game or any custom levels on this Device, we recommend you quit directly to the Dashboard from the Guide window and restart the game, or else you risk overwriting your old save game or old levels.", CTMain.Font36, MessageBoxPrompt.Okay, 640, 480);

        /// <summary>
        /// Keeps the not-signed-in message from being set again on every failed open. OpenContainer
        /// clears it after any successful open, so the warning can appear once more later.
        /// </summary>
        static bool NoSignInWarning = false;
        #endregion

        #endregion

        /// <summary>
        /// Opens the container synchronously and returns null if anything throws. Callers treat
        /// null as "no storage" and return early.
        /// </summary>
        public static StorageContainer OpenContainer(StorageDevice storageDevice)
        {
            try
            {
                IAsyncResult result = storageDevice.BeginOpenContainer("CTDV", null, null);
                // Blocks the calling thread until the platform answers. The workers queued by the
                // Schedule methods reach this on thread-pool threads.
                result.AsyncWaitHandle.WaitOne();
                StorageContainer container = storageDevice.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();
                NoSignInWarning = false;

                return container;
            }
            catch
            {
                // Local that hides the static tempGamer; it only decides which message to show.
                SignedInGamer tempGamer = Gamer.SignedInGamers[CTMain.IndexP1];
                if (tempGamer == null)
                {
                    if (!NoSignInWarning)
                    {
                        // Shown only once per run of failures; later failures without sign-in
                        // leave whatever message is current.
                        CTHUD.CurrentMessageBox = mboxCantSL_General;
                        NoSignInWarning = true;
                    }
                }
                else
                {
                    // A signed-in player whose open fails is told the device was removed, on every
                    // failure.
                    CTHUD.CurrentMessageBox = StorageHandler.mboxDeviceRemoved;
                } 
                return null;
            }
        }

        #region Level Editor Custom Level Storage Handling

        /// <summary>
        /// Looks for the name exactly as given, with no .sav added, in the folder picked by the
        /// editor's SP/MP menu, where selection 0 means CustomSP. A miss also sets the
        /// file-not-found message, so every false result is shown to the player.
        /// </summary>
        public static bool FileExists(string str)
        {
            Container = OpenContainer(Device);

            // Path.Combine with one argument returns it unchanged, so the prefix is just the
            // literal folder with its trailing backslash: "CustomSP\\" plus "Tower.sav" gives
            // CustomSP\Tower.sav.
            string saveLevelPath = CTLevelEditor.menuSPorMP.CurrentSelection == 0 ? Path.Combine("CustomSP\\")
                : Path.Combine("CustomMP\\");
            saveLevelPath = saveLevelPath + str;

            if (Container != null && Container.FileExists(saveLevelPath))
            {
                // Disposed but still referenced by the static field; the load and save methods
                // check IsDisposed and reopen it.
                Container.Dispose();
                return true;
            }

            if (Container != null) Container.Dispose();
            CTHUD.CurrentMessageBox = StorageHandler.mboxFileNotFound;
            return false;
        }

        /// <summary>
        /// Same check, but the bool picks the folder directly (true means CustomMP) and ".sav" is
        /// appended to the name.
        /// </summary>
        public static bool FileExists(string str, bool customLevelScreen)
        {
            Container = OpenContainer(Device);

            string saveLevelPath = customLevelScreen == true ? Path.Combine("CustomMP\\")
                : Path.Combine("CustomSP\\");
            saveLevelPath = saveLevelPath + str + ".sav";

            if (Container != null && Container.FileExists(saveLevelPath))
            {
                Container.Dispose();
                return true;
            }

            if (Container != null) Container.Dispose();
            CTHUD.CurrentMessageBox = StorageHandler.mboxFileNotFound;
            return false;
        }

        /// <summary>
        /// Deletes the name as given from the folder chosen by the editor menu and swallows any
        /// exception, including one from a null container. The opened container stays in Container,
        /// so the next load or save reuses it instead of opening another.
        /// </summary>
        public static void DeleteFiles(string filename)
        {
            Container = OpenContainer(Device);

            string saveLevelPath = CTLevelEditor.menuSPorMP.CurrentSelection == 0 ? Path.Combine("CustomSP\\")
                : Path.Combine("CustomMP\\");
            saveLevelPath = saveLevelPath + filename;

            try
            {
                Container.DeleteFile(saveLevelPath);
            }
            catch { ; }

            return;
        }

        /// <summary>
        /// Returns the saved SP and MP name lists, or an empty LevelListContainer when there is no
        /// device, no container, no file or unreadable XML. Unlike LoadPlayerInfo, a parse failure
        /// here shows no message.
        /// </summary>
        public static LevelListContainer LoadLevelList()
        {
            LevelListContainer llContainer = new LevelListContainer();

            // Every exit calls ResolveStorage, so the container is closed again before the caller
            // gets the result.
            if (Device == null)
            {
                ResolveStorage();
                CTHUD.CurrentMessageBox = mboxDeviceNotDetected;
                return llContainer;
            }

            if (!Device.IsConnected)
            {
                ResolveStorage();
                CTHUD.CurrentMessageBox = mboxDeviceRemoved;
                return llContainer;
            }

            // Reuses a container an earlier call left open; otherwise opens one.
            if (Container == null || Container.IsDisposed)
                Container = OpenContainer(Device);

            if (Container == null)
            {
                ResolveStorage();
                return llContainer;
            }

            string filename = "fulllevellist.sav";
            if (!Container.FileExists(filename))
            {
                ResolveStorage();

                return llContainer;
            }

            // OpenFile sits outside the try, so only errors from deserialization are turned into
            // an empty result.
            Stream stream = Container.OpenFile(filename, FileMode.Open);

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(LevelListContainer));
                llContainer = (LevelListContainer)serializer.Deserialize(stream);
            }
            catch
            {
                llContainer = new LevelListContainer();
            }
            finally
            {
                stream.Close();
            }

            ResolveStorage();
            return llContainer;
        }

        /// <summary>
        /// Same device, container and file checks as LoadLevelList. On unreadable XML it shows the
        /// corrupted message and returns defaults, so the caller always gets a usable object.
        /// </summary>
        public static PlayerStoredInfo LoadPlayerInfo()
        {
            PlayerStoredInfo playerInfo = new PlayerStoredInfo();

            if (Device == null)
            {
                ResolveStorage();
                CTHUD.CurrentMessageBox = mboxDeviceNotDetected;
                return playerInfo;
            }

            if (!Device.IsConnected)
            {
                ResolveStorage();
                CTHUD.CurrentMessageBox = mboxDeviceRemoved;
                return playerInfo;
            }

            if (Container == null || Container.IsDisposed)
                Container = OpenContainer(Device);

            if (Container == null)
            {
                ResolveStorage();
                return playerInfo;
            }

            string filename = "playerinfo.sav";
            if (!Container.FileExists(filename))
            {
                ResolveStorage();
                return playerInfo;
            }

            Stream stream = Container.OpenFile(filename, FileMode.Open);

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(PlayerStoredInfo));
                // XmlSerializer builds a new object with its default constructor and fills in only
                // the elements present in the file. Fields missing from an older save keep their
                // initializer values.
                playerInfo = (PlayerStoredInfo)serializer.Deserialize(stream);
            }
            catch
            {
                CTHUD.CurrentMessageBox = mboxFileCorrupted;
                playerInfo = new PlayerStoredInfo();
            }
            finally
            {
                stream.Close();
            }

            ResolveStorage();
            return playerInfo;
        }

        /// <summary>
        /// Reads the editor's forbidden-character array from the Content folder with File, not from
        /// the container. The device checks still come first, so without a connected device the
        /// file is never read. On success it replaces CTLevelEditor.IllegalChars, and on failure it
        /// leaves that array as it was.
        /// </summary>
        public static void LoadIllegalChars()
        {
            if (Device == null)
            {
                ResolveStorage();
                CTHUD.CurrentMessageBox = mboxDeviceNotDetected;
                return;
            }

            if (!Device.IsConnected)
            {
                ResolveStorage();
                CTHUD.CurrentMessageBox = mboxDeviceRemoved;
                return;
            }

            // Relative path, resolved against the process's working directory.
            string filename = Path.Combine("Content", "Levels", "illegalchars.sav");
            if (!File.Exists(filename))
            {
                ResolveStorage();
                return;
            }

            FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read);
            
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(char[]));
                CTLevelEditor.IllegalChars = (char[])serializer.Deserialize(stream);
            }
            catch
            {
                CTHUD.CurrentMessageBox = mboxFileCorrupted;
            }
            finally
            {
                stream.Close();
            }

            // Disposes any container another call left open and clears the busy flags, although
            // this method never opened one.
            ResolveStorage();
            return;
        }

        /// <summary>
        /// Rewrites fulllevellist.sav from llContainer after adding the editor's current level name
        /// to the list for its ruleset, unless that name is already there. The passed container is
        /// changed in place.
        /// </summary>
        public static void SaveLevelList(LevelListContainer llContainer)
        {
            if (Device == null)
            {
                CTHUD.CurrentMessageBox = mboxDeviceNotDetected;
                levelListToSave = null;
                isSaving = false;
                saveInProcess = false;
                ResolveStorage();
                return;

            }

            if (!Device.IsConnected)
            {
                CTHUD.CurrentMessageBox = mboxDeviceRemoved;
                levelListToSave = null;
                isSaving = false;
                saveInProcess = false;
                ResolveStorage();
                return;
            }

            if (Container == null || Container.IsDisposed)
                Container = OpenContainer(Device);

            // This exit leaves isSaving and saveInProcess alone; ResolveStorage clears them.
            if (Container == null)
            {
                ResolveStorage();
                return;
            }

            string saveLevelPath = "fulllevellist.sav";
            isSaving = true;

            // The old file is deleted before CreateFile, so each write starts from an empty file.
            if (Container.FileExists(saveLevelPath))
                Container.DeleteFile(saveLevelPath);

            Stream stream = Container.CreateFile(saveLevelPath);

            try
            {
                bool alreadyExists = false;

                if (CTLevelEditor.LevelCurrent != null)
                {
                    // Singleplayer levels are checked against SPList and every other ruleset
                    // against MPList.
                    foreach (string levelName in CTLevelEditor.LevelCurrent.RulesetType == RulesetType.Singleplayer
                    ? llContainer.SPList : llContainer.MPList)
                    {
                        // Ordinal, case-sensitive match, so "Tower" and "tower" both end up in the
                        // list.
                        if (levelName == CTLevelEditor.LevelCurrent.Name)
                        {
                            alreadyExists = true;
                            //we found a level with the same name, don't add. 
                            //because multiple levels can have the same name now
                            //but don't override, dialog box will instead ask before overriding
                            break;
                        }
                    }
                }

                if (!alreadyExists && CTLevelEditor.LevelCurrent != null)
                {
                    if (CTLevelEditor.LevelCurrent.RulesetType == RulesetType.Singleplayer)
                    {
                        llContainer.SPList.Add(CTLevelEditor.LevelCurrent.Name);
                    }
                    else
                    {
                        llContainer.MPList.Add(CTLevelEditor.LevelCurrent.Name);
                    }
                }

                // There is no catch, so a serialization error propagates after the finally block
                // has reset the flags and released storage.
                XmlSerializer serializer = new XmlSerializer(typeof(LevelListContainer));
                serializer.Serialize(stream, llContainer);
            }
            finally
            {
                stream.Close();

                levelListToSave = null;
                isSaving = false;
                saveInProcess = false;
                // Set in finally, so both menus are flagged for an update even when the write
                // threw.
                CTMainMenu.customLevelsUpdated = true;
                CTMultiplayerMenu.customLevelsUpdated = true;

                ResolveStorage();
            }
        }

        /// <summary>
        /// Synchronous custom-level load tied to the editor's SP/MP menu: selection 0 reads
        /// CustomSP and anything else reads CustomMP, with ".sav" appended. Failures return an
        /// empty Level; for unreadable XML it is a new Level built for the menu's ruleset.
        /// </summary>
        public static Level LoadLevel(string levelName)
        {
            Level level = new Level();

            if (Device == null)
            {
                ResolveStorage();
                CTHUD.CurrentMessageBox = mboxDeviceNotDetected;
                return level;
            }

            if (!Device.IsConnected)
            {
                ResolveStorage();
                CTHUD.CurrentMessageBox = mboxDeviceRemoved;
                return level;
            }

            if (Container == null || Container.IsDisposed)
                Container = OpenContainer(Device);

            if (Container == null)
            {
                ResolveStorage();
                return level;
            }

            string loadLevelPath = CTLevelEditor.menuSPorMP.CurrentSelection == 0 ? Path.Combine("CustomSP\\")
                : Path.Combine("CustomMP\\");
            loadLevelPath = loadLevelPath + levelName + ".sav";

            if (!Container.FileExists(loadLevelPath))
            {
                CTHUD.CurrentMessageBox = mboxFileNotFound;
                ResolveStorage();
                return level;
            }

            Stream stream = Container.OpenFile(loadLevelPath, FileMode.Open);

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Level));
                level = (Level)serializer.Deserialize(stream);
            }
            catch
            {
                CTHUD.CurrentMessageBox = mboxFileCorrupted;
                level = new Level((CTLevelEditor.menuSPorMP.CurrentSelection == 0)
                    ? RulesetType.Singleplayer : RulesetType.Multiplayer);
            }
            finally
            {
                stream.Close();
            }

            // Storage is released before the position shift, which only touches the in-memory
            // level.
            ResolveStorage();

            //floating level adjust

            if (CTMain.graphics.GraphicsDevice.Viewport.Height > 720)
            {
                // Positions on disk are relative to a 720-pixel-high area. On a taller viewport
                // every object moves down by half the extra height: 1080 gives (1080 - 720) / 2 =
                // 180. SaveLevel subtracts the same amount before writing, so the two must stay in
                // step.
                Vector2 Floater = new Vector2(0, (CTMain.graphics.GraphicsDevice.Viewport.Height - 720) / 2);

                foreach (LevelObject Obj in level.ListAllObjects)
                {
                    Obj.Position = Obj.Position + Floater;
                }
            }

            return level;
        }

        #endregion
        
        //SP only
        public static List<string> LoadCampaign()
        {
            // Reads the ordered campaign level names from the Content folder, so no device is
            // needed. A missing file shows file-not-found and unreadable XML shows file-corrupted,
            // and both return an empty list.
            List<string> listOfLevels = new List<string>();

            string fullDirectory = Path.Combine("Content", "Levels", "SP", "CampaignList.sav");
            if (!File.Exists(fullDirectory))
            {
                CTHUD.CurrentMessageBox = mboxFileNotFound;
                ResolveStorage();
                return listOfLevels;
            }

            FileStream stream = File.Open(fullDirectory, FileMode.Open, FileAccess.Read);

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
                listOfLevels = (List<string>)serializer.Deserialize(stream);
            }
            catch
            {
                CTHUD.CurrentMessageBox = mboxFileCorrupted;
            }
            finally
            {
                stream.Close();
            }

            // Called although no container was used; it still clears the busy flags and any
            // container another call left open.
            ResolveStorage();
            return listOfLevels;
        }

        //schedule thread to process level loading
        public static void ScheduleLoadLevel(string levelName)
        {
            //STORAGE COOLDOWN "FIX" --> DO NOT ALLOW LOAD TO HAPPEN MULTIPLE TIMES A SECOND
            if (!loadInProcess)
            {
                // The shared fields are written before queuing so the worker reads this request.
                // This overload always asks for a singleplayer campaign level.
                levelToProcess = levelName;
                LoadType = LoadLevelType.Campaign;
                isMulti = false;
                ThreadPool.QueueUserWorkItem(new WaitCallback(StorageHandler.LoadLevelSP));
                loadInProcess = true;
            }
        }

        /// <summary>
        /// Shared with the LoadLevelSP worker and written only by the ScheduleLoadLevel overloads
        /// while no load is in process.
        /// </summary>
        static LoadLevelType LoadType = LoadLevelType.Campaign;
        static bool isMulti = false;

        /// <summary>
        /// The type picks custom storage, campaign content or special content. isMultiplayer picks
        /// the SP or MP folder for custom and campaign loads, and special levels ignore it.
        /// </summary>
        public static void ScheduleLoadLevel(string levelName, LoadLevelType type, bool isMultiplayer)
        {
            //STORAGE COOLDOWN "FIX" --> DO NOT ALLOW LOAD TO HAPPEN MULTIPLE TIMES A SECOND
            if (!loadInProcess)
            {
                levelToProcess = levelName;
                LoadType = type;
                isMulti = isMultiplayer;
                ThreadPool.QueueUserWorkItem(new WaitCallback(StorageHandler.LoadLevelSP));
                loadInProcess = true;
            }
        }

        //thread for LoadLevel of a specific level
        //custom levels are read from the storage device,
        //campaign and special levels from the game's content files.
        public static void LoadLevelSP(Object obj)
        {
            // Placeholder, so that each early exit still leaves a non-null LevelRetrieved.
            Level level = new Level();
            // Cleared first, so a caller polling ReadyToRetrieveLevel cannot pick up the previous
            // load's result while this one runs.
            readyToRetrieveLevel = false;
            string fullDirectory = "";

            if (LoadType == LoadLevelType.Custom)
            {
                // These two checks set a fallback result but do not return; the container step
                // below decides whether the load goes on.
                if (Device == null)
                    LevelRetrieved = level;

                if (Device != null && !Device.IsConnected)
                    LevelRetrieved = level;

                if (Container == null || Container.IsDisposed)
                    Container = OpenContainer(Device);

                if (Container == null)
                {
                    ResolveStorage();
                    LevelRetrieved = level;
                    ResolveStorage();
                    return;
                }

                // Custom files live in CustomSP or CustomMP inside the container and are named
                // after the level plus ".sav", as SaveLevel writes them.
                fullDirectory = isMulti == true ? Path.Combine("CustomMP\\")
                    : Path.Combine("CustomSP\\");

                fullDirectory = fullDirectory + levelToProcess + ".sav";

                if (!Container.FileExists(fullDirectory))
                {
                    CTHUD.CurrentMessageBox = mboxFileNotFound;
                    ResolveStorage();
                    LevelRetrieved = level;

                    return;
                }
            }
            else
            {
                if (LoadType == LoadLevelType.Campaign)
                {
                    if (!isMulti)
                    {
                        fullDirectory = Path.Combine("Content", "Levels", "SP", levelToProcess + ".sav");
                    }
                    else
                    {
                        fullDirectory = Path.Combine("Content", "Levels", "MP", levelToProcess + ".sav");
                    }
                }
                else if (LoadType == LoadLevelType.Special)
                {
                    fullDirectory = Path.Combine("Content", "Levels", "Special", levelToProcess + ".sav");
                }

                // A LoadType other than Campaign or Special leaves the path empty, which
                // File.Exists reports as missing.
                if (!File.Exists(fullDirectory))
                {
                    CTHUD.CurrentMessageBox = mboxFileNotFound;
                    ResolveStorage();
                    LevelRetrieved = level;

                    return;
                }
            }
            

            // Content files are read with File directly; custom files are read through the
            // container opened above.
            if (LoadType != LoadLevelType.Custom)
            {
                FileStream stream = File.Open(fullDirectory, FileMode.Open, FileAccess.Read);

                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Level));
                    level = (Level)serializer.Deserialize(stream);
                }
                catch
                {
                    CTHUD.CurrentMessageBox = mboxFileCorrupted;
                    level = new Level();
                }
                finally
                {
                    stream.Close();

                    // Set in finally, so even the replacement Level from a failed parse is marked
                    // special.
                    if (LoadType == LoadLevelType.Special)
                    {
                        level.SpecialLevel = true;
                    }
                }
            }
            else
            {

                Stream stream = Container.OpenFile(fullDirectory, FileMode.Open);

                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Level));
                    level = (Level)serializer.Deserialize(stream);
                }
                catch
                {
                    CTHUD.CurrentMessageBox = mboxFileCorrupted;
                    level = new Level();
                }
                finally
                {
                    stream.Close();
                }
            }

            ResolveStorage();

            LevelRetrieved = level; // Set at the end of the method so CTIngame.ProcessLevel() doesn't invoke a NullReferenceException
            // Set after LevelRetrieved, so the flag turns true only once a result is in place.
            readyToRetrieveLevel = true;
        }

        //Retrieve the level loaded from the LoadLevelSP() method
        public static void RetrieveLevelSP(ref Level levelProvided)
        {
            // Hands over whatever the last LoadLevelSP stored, so it belongs after
            // ReadyToRetrieveLevel has turned true. It then clears the request name and flags so a
            // new load can be scheduled.
            levelProvided = LevelRetrieved;
            levelToProcess = "";
            readyToRetrieveLevel = false;
            loadInProcess = false;
        }

        //schedule thread to process level saving
        public static void ScheduleSavePlayerProgress()
        {
            //STORAGE COOLDOWN "FIX" --> DO NOT ALLOW SAVE TO HAPPEN MULTIPLE TIMES A SECOND
            if (!saveInProcess)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(StorageHandler.SavePlayerProgress));
                saveInProcess = true;
            }
        }
        
        //thread for saving player achievments to file
        public static void SavePlayerProgress(Object obj)
        {
            // Writes CTMain.PlayerInfo to playerinfo.sav. Missing or disconnected devices show a
            // message and drop the save.
            if (Device == null)
            {
                CTHUD.CurrentMessageBox = mboxDeviceNotDetected;
                isSaving = false;
                saveInProcess = false;
                ResolveStorage();
                return;
            }

            if (!Device.IsConnected)
            {
                CTHUD.CurrentMessageBox = StorageHandler.mboxDeviceRemoved;
                isSaving = false;
                saveInProcess = false;
                ResolveStorage();
                return;
            }

            if (Container == null || Container.IsDisposed)
                Container = OpenContainer(Device);

            if (Container == null)
            {
                ResolveStorage();
                return;
            }

            string saveLevelPath = "playerinfo.sav";
            isSaving = true;

            if (Container.FileExists(saveLevelPath))
                Container.DeleteFile(saveLevelPath);

            Stream stream = Container.CreateFile(saveLevelPath);

            try
            {
                // Copies the reference, so after the first save PlayerInfo and CTMain share one
                // best-results list.
                CTMain.PlayerInfo.PlayerBestResults = CTMain.PlayerBestResults;

                XmlSerializer serializer = new XmlSerializer(typeof(PlayerStoredInfo));
                serializer.Serialize(stream, CTMain.PlayerInfo);
            }
            catch
            {
                // A write error is reported with the corrupted-file message and goes no further.
                CTHUD.CurrentMessageBox = mboxFileCorrupted;
            }
            finally
            {
                stream.Close();
                isSaving = false;
                saveInProcess = false;
            }

            ResolveStorage();
        }

        public static void ScheduleSavePlayerOptions()
        {
            if (!saveInProcess)
            {
                // Uses the same gate as the other saves. The options worker never clears
                // saveInProcess itself; its ResolveStorage calls do.
                ThreadPool.QueueUserWorkItem(new WaitCallback(StorageHandler.SavePlayerOptions));
                saveInProcess = true;
            }
        }

        //thread for saving the PC options to file, as SavePlayerProgress does the player info
        public static void SavePlayerOptions(Object obj)
        {
            if (Device == null || !Device.IsConnected)
            {
                // One check covers both failures; the message shows which one it was.
                CTHUD.CurrentMessageBox = Device == null ? mboxDeviceNotDetected : mboxDeviceRemoved;
                ResolveStorage();
                return;
            }

            if (Container == null || Container.IsDisposed)
                Container = OpenContainer(Device);

            if (Container == null)
            {
                ResolveStorage();
                return;
            }

            string saveOptionsPath = "playeroptions.sav";
            isSaving = true;

            if (Container.FileExists(saveOptionsPath))
                Container.DeleteFile(saveOptionsPath);

            // The using block disposes the stream even if serialization throws.
            using (Stream stream = Container.CreateFile(saveOptionsPath))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(PlayerOptionsInfo));
                serializer.Serialize(stream, CTMain.PlayerOptions);
            }

            ResolveStorage();
        }

        //schedule thread to process level saving
        public static void ScheduleSaveLevel(Level level)
        {
            //STORAGE COOLDOWN "FIX" --> DO NOT ALLOW SAVE TO HAPPEN MULTIPLE TIMES A SECOND
            if (!saveInProcess)
            {
                // The level is saved by reference, not copied, and SaveLevel shifts its object
                // positions in place while writing, then shifts them back.
                levelToSave = level;
                ThreadPool.QueueUserWorkItem(new WaitCallback(StorageHandler.SaveLevel));
                saveInProcess = true;
            }
        }
        
        // Thread for saving a level.
        public static void SaveLevel(Object obj)
        {
            // Writes levelToSave to CustomSP or CustomMP according to its ruleset, creating both
            // folders if they are absent and replacing any file of the same name. During the write
            // the level's positions are shifted back to the 720-pixel frame.
            if (Device == null)
            {
                CTHUD.CurrentMessageBox = mboxDeviceNotDetected;
                levelToSave = null;
                isSaving = false;
                saveInProcess = false;
                ResolveStorage();
                return;
                
            }

            if (!Device.IsConnected)
            {
                CTHUD.CurrentMessageBox = mboxDeviceRemoved;
                levelToSave = null;
                isSaving = false;
                saveInProcess = false;
                ResolveStorage();
                return;
            }

            if (Container == null || Container.IsDisposed)
                Container = OpenContainer(Device);

            if (Container == null)
            {
                ResolveStorage();
                return;
            }

            // The path is folder plus level Name plus ".sav", matching what LoadLevel and
            // LoadLevelSP build for the same name.
            string saveLevelPath = levelToSave.RulesetType == RulesetType.Singleplayer ? Path.Combine("CustomSP\\")
                : Path.Combine("CustomMP\\");
            saveLevelPath = saveLevelPath + levelToSave.Name + ".sav";

            isSaving = true;

            // Both folders are ensured on every save, so later FileExists and load calls on either
            // folder find the directory.
            if (!Container.DirectoryExists("CustomSP"))
                Container.CreateDirectory("CustomSP");

            if (!Container.DirectoryExists("CustomMP"))
                Container.CreateDirectory("CustomMP");

            if (Container.FileExists(saveLevelPath))
                Container.DeleteFile(saveLevelPath);

            //floating level adjust

            Vector2 HeightDifference = Vector2.Zero;
            if (CTMain.graphics.GraphicsDevice.Viewport.Height > 720)
            {
                // Subtracts the offset LoadLevel adds, for example 180 on a 1080 viewport. On
                // viewports 720 high or less HeightDifference stays zero, so the restore loop
                // below changes nothing.
                HeightDifference = new Vector2(0, (CTMain.graphics.GraphicsDevice.Viewport.Height - 720) / 2);

                foreach (LevelObject Obj in levelToSave.ListAllObjects)
                {
                    Obj.Position = Obj.Position - HeightDifference;
                }
            }


            Stream stream = Container.CreateFile(saveLevelPath);

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Level));
                serializer.Serialize(stream, levelToSave);
            }
            finally
            {
                stream.Close();

                // Restores the positions in finally, so the level being edited is back in screen
                // coordinates even if serialization threw.
                foreach (LevelObject Obj in levelToSave.ListAllObjects)
                {
                    Obj.Position = Obj.Position + HeightDifference;
                }

                levelToSave = null;
                isSaving = false;
                saveInProcess = false;
            }

            ResolveStorage();
        }

        /// <summary>
        /// Ends any storage operation: it marks storage acquired, clears the selector steps and
        /// every loading and saving flag, and disposes and drops the shared container. A second
        /// call is harmless because the null check guards the dispose. Since StorageAcquired
        /// becomes true, Update takes no new device until something sets it false.
        /// </summary>
        public static void ResolveStorage()
        {
            StorageAcquired = true;
            AcquireStorage = false;
            AcquiringStorage = false;
            AcquisitionEnded = false;

            IsLoading = false;
            isSaving = false;
            saveInProcess = false;
            loadInProcess = false;

            if (Container != null)
            {
                Container.Dispose();
                Container = null;
            }
        }

        /// <summary>
        /// Advances device selection without blocking. A request starts the selector once the Guide
        /// is hidden, a later call notices that it completed, and a later call still reads the
        /// chosen device.
        /// </summary>
        public static void Update()
        {
            if (AcquireStorage == true && !Guide.IsVisible)
            {
                // Reuses an unfinished selector request instead of starting a second one.
                if (Result == null || Result.IsCompleted)
                {
                    Result = StorageDevice.BeginShowSelector(CTMain.IndexP1, null, null);
                }
                AcquiringStorage = true;
                AcquireStorage = false;
            }

            if (AcquiringStorage && Result != null && Result.IsCompleted)
            {
                AcquisitionEnded = true;
                AcquiringStorage = false;
            }

            // Waits for the Guide to close, for StorageAcquired to be false and for IsLoading to
            // be clear, so EndShowSelector runs once per selection.
            if (AcquisitionEnded && !StorageAcquired && !Guide.IsVisible && !IsLoading)
            {
                try
                {
                    // If this throws, the finally block still advances LoadState and marks storage
                    // acquired, the exception leaves Update, and Device keeps its old value.
                    Device = StorageDevice.EndShowSelector(Result);
                }
                finally
                {
                    // Each device selection moves the game's load-state counter forward by one.
                    CTMain.LoadState += 1;
                    IsLoading = true;

                    StorageAcquired = true;
                    AcquisitionEnded = false;
                }
            }
        }
    }
}

/*
 * Keeps a static list of ten high-score records and stores it as HighScores.xml in a storage
 * container on an XNA storage device. LoadBestTimes, SaveBestTimes and SaveNewScores each call
 * their callback directly, with a null result, when a connected device is already cached.
 * Otherwise they open the device selector asynchronously and let the callback end it and cache the
 * device. Callbacks read or write the file inside the container, and a missing file is replaced by
 * default scores through InitializeScores. The device, the selector result and the list are static
 * and shared by all calls, and caught exception messages go to StaticVariables.strE.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
namespace MyLanderObj
{
    public sealed class CE_HighScore
    {
        /// <summary>
        /// Set only by SelectDevice and read by CheckIfExists; the callbacks take a parameter of
        /// the same name that hides this field.
        /// </summary>
        public static IAsyncResult result;
        /// <summary>
        /// Cached after the first successful selection; while it stays connected no further
        /// selector is shown.
        /// </summary>
        public static StorageDevice device;
       /// <summary>
       /// Name of the storage container that holds the score file.
       /// </summary>
       const string gameName = "Lander";
        // number of high scores to save to xml
        const int numScores = 10;

        // List of Highscore objects
        
        public static List<HighScoreData> highScores = new List<HighScoreData>();

        // public structure to hold HighScore data
        [Serializable]
        public struct HighScoreData
        {
            public string PlayerName;
            public int LevelNumber;
            /// <summary>
            /// Entries are kept in descending Score order, and SaveBestTimesCallback relies on that
            /// order to find the insertion point.
            /// </summary>
            public int Score;
            /// <summary>
            /// Defaults use 3; entries added by SaveBestTimesCallback leave this and LevelNumber at
            /// 0.
            /// </summary>
            public int Difficulty;
        }

        /// <summary>
        /// Shows the selector for StaticVariables.pIndex and waits for it by calling End right
        /// after Begin; the result is kept in the static field for CheckIfExists.
        /// </summary>
        public static void SelectDevice()
        {
            
            result = Microsoft.Xna.Framework.GamerServices.Guide.BeginShowStorageDeviceSelector(StaticVariables.pIndex, null, null);
            device = Microsoft.Xna.Framework.GamerServices.Guide.EndShowStorageDeviceSelector(result);


        }

        /// <summary>
        /// Returns as soon as the selector is opened, so on that path highScores still holds the
        /// old list when this method returns and is replaced later by the callback.
        /// </summary>
        public static void LoadBestTimes()
        {

            if (device != null && device.IsConnected)
            {
                LoadBestTimesCallback(null);
                return;
            }


            try
            {
                Guide.BeginShowStorageDeviceSelector(LoadBestTimesCallback, null);
            }
            catch (Exception exp)
            {
                StaticVariables.strE = exp.Message;
            }

            
            
        }

        

        /// <summary>
        /// result is null when this is called directly with a cached device. An existing file
        /// replaces highScores with its contents; otherwise the default scores are created and
        /// written.
        /// </summary>
        private static void LoadBestTimesCallback(IAsyncResult result)
        {
            try
            {
                    if (result != null && result.IsCompleted)
                    {
                        device = Guide.EndShowStorageDeviceSelector(result);
                    }

                    if (device != null && device.IsConnected)
                    {
                        using (StorageContainer container = device.OpenContainer(gameName))
                        {
                            // Get the path of the save game
                            string filename = Path.Combine(container.Path, "HighScores.xml");
                            // Open the file
                            if (File.Exists(filename))
                            {
                                using (FileStream fileStream = File.Open(filename, FileMode.Open))
                                {
                                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<HighScoreData>));
                                    // Assigns a new list object, so a reference returned earlier
                                    // by GetHighScores keeps pointing at the previous list.
                                    highScores = (List<HighScoreData>)xmlSerializer.Deserialize(fileStream);
                                    container.Dispose();
                                }
                            }
                            else
                            {
                                // The container is closed first; InitializeScores then opens it
                                // again through SaveNewScores to write the defaults.
                                container.Dispose();
                                InitializeScores();
                            }
                        }
                    }
            }
            catch (Exception ex)
            {
                
                StaticVariables.strE = ex.Message;
                // Retried once, only after a device was just chosen; a retry with the device
                // already connected would come straight back here.
                if (result != null)
                    LoadBestTimes();


            }
        }

        public static void SaveBestTimes()
        {
            if (device != null && device.IsConnected)
            {
                SaveBestTimesCallback(null);
                return;
            }
            
            try
            {
                Guide.BeginShowStorageDeviceSelector(SaveBestTimesCallback, null);
            }
            catch (Exception exp)
            {
                StaticVariables.strE = exp.Message;
            }
        }

        /// <summary>
        /// Merges StaticVariables.pScore into the saved table and writes the table back.
        /// CheckIfExists runs first so that, with a device already cached, a missing file is
        /// created with defaults before File.OpenRead needs it.
        /// </summary>
        static void SaveBestTimesCallback(IAsyncResult result)
        {
            
            try
            {
                CheckIfExists();
                int newEntryIndex = 0;
                // Save a device and create a new sub directory
                if (result != null && result.IsCompleted)
                {
                    device = Guide.EndShowStorageDeviceSelector(result);
                }

                if (device != null && device.IsConnected)
                {
                    using (StorageContainer container = device.OpenContainer(gameName))
                    {
                        // Get the path of the save game
                        string filename = Path.Combine(container.Path, "HighScores.xml");
                            using (FileStream fileStream = File.OpenRead(filename))
                            {
                                XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<HighScoreData>));
                                    highScores = (List<HighScoreData>)xmlSerializer.Deserialize(fileStream);
                                    // insert the player into the high scores
                                    // see if player scored any higher than others
                                    bool isHighScore = false;
                                    // Finds the first entry that the new score beats strictly, so
                                    // a tie does not displace an entry. With scores 2000, 1800,
                                    // 1600, 1400 and so on, a score of 1500 gives index 3.
                                    for (int i = 0; i < highScores.Count; i++)
                                    {
                                        if (StaticVariables.pScore > highScores[i].Score)
                                        {
                                            newEntryIndex = i;
                                            isHighScore=true;
                                            break;
                                        }
                                    }

                                    if (isHighScore)
                                    {
                                        // Shifts entries from newEntryIndex down by one,
                                        // overwriting the last, so the list keeps its length and
                                        // the lowest score drops off; in the example, 1400 moves
                                        // to index 4 and the old last entry is lost.
                                        for (int i = highScores.Count - 1; i > newEntryIndex; i--)
                                        {
                                            highScores[i] = highScores[i - 1];
                                        }

                                        HighScoreData ourNewHS;
                                        ourNewHS = new HighScoreData();
                                        ourNewHS.Score = StaticVariables.pScore;

                                        // hack if null we just call the player guest
                                        if (Gamer.SignedInGamers[StaticVariables.pIndex] != null)
                                        {
                                            SignedInGamer profile = Gamer.SignedInGamers[StaticVariables.pIndex];
                                            ourNewHS.PlayerName = profile.Gamertag;
                                        }
                                        else
                                        {
                                            ourNewHS.PlayerName = "Guest";
                                        }


                                        highScores[newEntryIndex] = ourNewHS;
                                    }

                                    

                            }
                        // The read stream above is closed by then; File.Create truncates the file
                        // and the whole list is written, even when the score made no entry.
                        using (FileStream fileStream = File.Create(filename))
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<HighScoreData>));
                            xmlSerializer.Serialize(fileStream, highScores);
                            // Dispose the container, to commit changes
                            container.Dispose();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Retried once, as in LoadBestTimesCallback.
                if (result != null)
                    SaveBestTimes();
                StaticVariables.strE = exp.Message;
            }
        }

        /// <summary>
        /// Builds ten default entries named player 1, all at difficulty 3, then writes them through
        /// SaveNewScores.
        /// </summary>
        static void InitializeScores()
        {
            HighScoreData newHS;

            // Replaces whatever the list already holds. The scores run from i = 10 (2000, level
            // 10) down to i = 1 (200, level 1).
            highScores.Clear();
            for (int i = numScores; i > 0; i--)
            {
                newHS = new HighScoreData();
                newHS.PlayerName = "player 1";
                newHS.LevelNumber = i;
                newHS.Score = i * 200;
                newHS.Difficulty = 3;
                highScores.Add(newHS);
            }

            SaveNewScores();
        }

        /// <summary>
        /// Starts a load and returns the static list at once; on the asynchronous path the list is
        /// filled in later, so callers that read CE_HighScore.highScores afterwards, as
        /// HighScoreScreen.Draw does, see the loaded data.
        /// </summary>
        public static List<HighScoreData> GetHighScores()
        {
            LoadBestTimes();

            return highScores;
        }


        /// <summary>
        /// Writes the current list unchanged, with the same cached-device shortcut and selector
        /// fallback as SaveBestTimes.
        /// </summary>
        private static void SaveNewScores()
        {
            if (device != null && device.IsConnected)
            {
                SaveNewScoresCallback(null);
                return;
            }
           
            try
            {
                Guide.BeginShowStorageDeviceSelector(SaveNewScoresCallback, null);
            }
            catch (Exception exp)
            {
                StaticVariables.strE = exp.Message;
            }
        }

        /// <summary>
        /// Overwrites HighScores.xml with highScores; nothing is read or merged.
        /// </summary>
        static void SaveNewScoresCallback(IAsyncResult result)
        {
            try
            {
                // Save a device and create a new sub directory
                if (result != null && result.IsCompleted)
                {
                    device = Guide.EndShowStorageDeviceSelector(result);
                }
                if (device != null && device.IsConnected)
                {
                    using (StorageContainer container = device.OpenContainer(gameName))
                    {
                        // Get the path of the save game
                        string filename = Path.Combine(container.Path, "HighScores.xml");
                        using (FileStream fileStream = File.Create(filename))
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<HighScoreData>));
                            xmlSerializer.Serialize(fileStream, highScores);
                            // Dispose the container, to commit changes
                            container.Dispose();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Retried once, as in LoadBestTimesCallback.
                if (result != null)
                    SaveNewScores();
                StaticVariables.strE = exp.Message;
            }

        }

        /// <summary>
        /// Uses the static result from SelectDevice, not a callback's argument, and does nothing
        /// unless a connected device is known. When the file is missing it writes the defaults.
        /// </summary>
        static void CheckIfExists()
        {
            if (result != null && result.IsCompleted)
            {
                device = Guide.EndShowStorageDeviceSelector(result);
            }
            if (device != null && device.IsConnected)
            {
                using (StorageContainer container = device.OpenContainer(gameName))
                {
                    // Get the path of the save game
                    string filename = Path.Combine(container.Path, "HighScores.xml");
                    // Open the file
                    if (!File.Exists(filename))
                    {
                        
                        container.Dispose();
                        InitializeScores();
                    }
                }
            }
        }


    }
}

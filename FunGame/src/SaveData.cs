/*
 * Holds campaign progress as an XML-serialized record and moves it between the game and storage.
 * SaveGame copies fields from GameData and PlayerData into a new SaveData and writes it to
 * CampaignSave plus the slot number with a .sav extension inside the "Abaddon" storage container.
 * LoadSlot reads and deserializes that file, returning null when it is missing or unreadable, and
 * LoadGame then copies a loaded record back into GameData and PlayerData. DeleteSlot removes a
 * slot's file and ignores any error.
 */
using System;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

namespace FunGame
{
    /// <summary>
    /// XmlSerializer writes the public fields and needs the public parameterless constructor.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        // Campaign Level
        public int CurrentLevel;
        // Abaddon Data
        public TurretInfo[] AbaddonTurretData = new TurretInfo[10];

        // Player Data
        public float CurrentCash;
        public string ShipName;
        public string GunName;
        public string TurretName;
        public float AbaddonArmor;

        // Level Data
        public bool FirstPowerOrb;
        
        public AbilityType RbAbility;
        public AbilityType LbAbility;

        public int RepairNum;

        public string GamerName;
        public int Slot;

        public float TotalCashInjections; // From dead Abaddon drones

        /// <summary>
        /// Left empty so the serializer can build instances before filling the fields.
        /// </summary>
        public SaveData()
        {

        }

        //----------------------------------------------------------------
        public static void SaveGame(StorageDevice device, GameData gameData, PlayerData playerData, int slot, ScreenManager screenManager)
        {
            // Create the data to save
            try
            {
                // Each save starts from a new record, so fields SaveGame does not set are written
                // with their defaults.
                SaveData data = new SaveData();
                data.AbaddonArmor = gameData.AbaddonArmor;
                // This stores the game's array reference, not a copy, so the record serializes
                // whatever the array holds at that moment.
                data.AbaddonTurretData = gameData.AbaddonTurretInfo;
                data.CurrentLevel = gameData.CurrentLevel;

                // LB maps to Ability1 and RB to Ability2; LoadGame uses the same pairing, so both
                // must change together.
                data.LbAbility = playerData.Ability1;
                data.RbAbility = playerData.Ability2;
                data.ShipName = playerData.CurrentShipAttributes.Name;
                data.TurretName = playerData.TurretAttributes.Name;
                data.GunName = playerData.ForwardGunAttributes.Name;
                data.FirstPowerOrb = gameData.FirstPowerOrbPickUp;
                data.CurrentCash = playerData.CurrentCash;
                // The slot number picks the file name: slot 2 writes CampaignSave2.sav.
                data.Slot = slot;
                data.TotalCashInjections = playerData.TotalCashInjections;

                // Open a storage container.
                StorageContainer container = device.OpenContainer("Abaddon");

                // Get the path of the save game.
                string filename = Path.Combine(container.Path, "CampaignSave" + (slot).ToString() + ".sav");

                // Open the file, creating it if necessary.
                FileMode mode;
                // An existing file is truncated so no bytes from a longer earlier save remain
                // after the new XML.
                if (File.Exists(filename))
                    mode = FileMode.Truncate;
                else
                    mode = FileMode.Create;

                FileStream stream = File.Open(filename, mode);
                

                // Convert the object to XML data and put it in the stream.
                XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
                // Any failure from opening the container to writing is caught below and shown as a
                // message box, and nothing is rethrown.
                serializer.Serialize(stream, data);

                // Close the file.
                stream.Close();

                // Dispose the container, to commit changes.
                container.Dispose();
            }
            catch
            {
                screenManager.AddScreen(new MessageBoxScreen("Error saving!"), null);
            }

        }
        //------------------------------------------------------------
        public static void LoadGame(SaveData data, GameData gameData, PlayerData playerData)
        {
            // LoadGame has no error handling, so exceptions from the copies or lookups reach the
            // caller.
            gameData.CurrentLevel = data.CurrentLevel;
            // CopyTo fills the game's existing array from index 0 and throws if the saved array is
            // longer than it.
            data.AbaddonTurretData.CopyTo(gameData.AbaddonTurretInfo, 0);
            gameData.FirstPowerOrbPickUp = data.FirstPowerOrb;
            gameData.AbaddonArmor = data.AbaddonArmor;
            
            playerData.CurrentCash = data.CurrentCash;
            // Equipment is saved by name and looked up again through BuyLists on load.
            playerData.CurrentShipAttributes = BuyLists.GetShipAttributes(data.ShipName);
            playerData.ForwardGunAttributes = BuyLists.GetFixedGunAttributes(data.GunName);
            playerData.TurretAttributes = BuyLists.GetTurretAttributes(data.TurretName);
            playerData.Ability2 = data.RbAbility;
            playerData.Ability1 = data.LbAbility;
            playerData.TotalCashInjections = data.TotalCashInjections;
            
        }
        //------------------------------------------------------------
        public static SaveData LoadSlot(StorageDevice device, GameData gameData, PlayerData playerData, int slot)
        {
            // Open a storage container.
            try
            {
                // The using block disposes the container on every exit path, including the early
                // return and the return inside the inner try.
                using (StorageContainer container = device.OpenContainer("Abaddon"))
                {
                    // Get the path of the save game.
                    string filename = Path.Combine(container.Path, "CampaignSave" + (slot).ToString() + ".sav");

                    // Check to see whether the save exists.
                    if (!File.Exists(filename))
                    {
                        // A missing file returns null, the same result as a read failure.
                        return null; // Didn't load or no file there.
                    }

                    // Open the file.
                    FileStream stream = new FileStream(filename, FileMode.Open);

                    // Read the data from the file.
                    XmlSerializer serializer;
                    SaveData data;
                    try
                    {
                        serializer = new XmlSerializer(typeof(SaveData));
                        data = new SaveData();
                        data = (SaveData)serializer.Deserialize(stream);


                        // The finally block disposes the stream before this value reaches the
                        // caller.
                        return data;
                    }
                    finally
                    {
                        // Close the file.
                        if (stream != null)
                            stream.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                // Every failure, including malformed XML, ends here, so null does not tell a
                // missing save from a bad one.
                return null;
            }
        }
        //------------------------------------------------------
        public static void DeleteSlot(StorageDevice device, int slot)
        {

            // Errors while opening the container or deleting are swallowed, so the caller gets no
            // sign that the delete failed.
            try
            {
                using (StorageContainer container = device.OpenContainer("Abaddon"))
                {
                    // Get the path of the save game.
                    string filename = Path.Combine(container.Path, "CampaignSave" + slot.ToString() + ".sav");
                    // Check to see whether the save exists.
                    if (!File.Exists(filename))
                        return; // Didn't load or no file there.

                    // Delete the file.
                    File.Delete(filename);
                }
            }
            catch
            {
                
            }
            
        }
        //------------------------------------------------------
        
    }
}

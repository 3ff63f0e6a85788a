using System.IO;
using System.Text.Json;
using NeonPlay;
using NeonPlay.Collections.Generic;

namespace Game
{
    /// <summary>
    /// Reads the game data shipped inside the assembly: mini-game tuning, vehicles, explosions and
    /// sounds. Asset names for vehicle models are built from key/value parameters.
    /// </summary>
    public class DataManager : Manager
    {
        private const string DataResourceName = "Game.Data.GameData.json";

        public DataStorageMiniGameNode MiniGameData { get; private set; }
        public Dictionary<string, DataStorageVehicle> VehicleMap { get; private set; }
        public Dictionary<string, DataStorageExplosion> ExplosionMap { get; private set; }
        public Dictionary<MiniGameSceneSoundEnums.MiniGameSceneSoundType, DataStorageMiniGameSound> MiniGameSounds { get; private set; }

        public void LoadAssets()
        {
            GameData data;
            using (Stream stream = typeof(DataManager).Assembly.GetManifestResourceStream(DataResourceName))
            {
                data = JsonSerializer.Deserialize<GameData>(stream, new JsonSerializerOptions { IncludeFields = true });
            }

            MiniGameData = data.miniGame;

            VehicleMap = new Dictionary<string, DataStorageVehicle>();
            foreach (DataStorageVehicle vehicle in data.vehicles)
            {
                VehicleMap.Add(vehicle.id, vehicle);
            }

            ExplosionMap = new Dictionary<string, DataStorageExplosion>();
            foreach (var explosion in data.explosions)
            {
                ExplosionMap.Add(explosion.Key, explosion.Value);
            }

            MiniGameSounds = new Dictionary<MiniGameSceneSoundEnums.MiniGameSceneSoundType, DataStorageMiniGameSound>();
            foreach (var sound in data.miniGameSounds)
            {
                MiniGameSounds.Add(sound.Key, sound.Value);
            }
        }

        public Dictionary<string, string> GetDefaultAssetParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["objecttype"] = "object";
            parameters["lod"] = "0";
            parameters["identifier"] = "";
            return parameters;
        }

        /// <summary>
        /// For example a vehicle with identifier compact at lod 0 is named "vehicle_compact_lod0".
        /// </summary>
        public string GetAssetName(Dictionary<string, string> parameters)
        {
            return parameters["objecttype"] + "_" + parameters["identifier"] + "_lod" + parameters["lod"];
        }

        private class GameData
        {
            public DataStorageMiniGameNode miniGame;
            public DataStorageVehicle[] vehicles;
            public System.Collections.Generic.Dictionary<string, DataStorageExplosion> explosions;
            public System.Collections.Generic.Dictionary<MiniGameSceneSoundEnums.MiniGameSceneSoundType, DataStorageMiniGameSound> miniGameSounds;
        }
    }
}

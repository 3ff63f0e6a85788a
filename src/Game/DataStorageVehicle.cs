namespace Game
{
    /// <summary>
    /// One vehicle type: its spawn weight, mass, armour and the explosion it makes.
    /// </summary>
    public class DataStorageVehicle
    {
        public string id;
        public int SpawnWeight;
        public float mass;
        public string explosionId;
        public float armour;
    }
}

using NeonPlay.AudioManagement;

namespace Game
{
    /// <summary>
    /// The clips one sound type picks from, and the least time between two instances of it.
    /// </summary>
    public class DataStorageMiniGameSound
    {
        public AudioClipProperties[] audioClipProperties;
        public float minDelayBetweenCreatingInstance;
    }
}

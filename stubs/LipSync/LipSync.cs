// Stand-in for the LipSync package (RogoDigital.Lipsync): it keeps the data it is asked to
// play; no face is animated.
using UnityEngine;

namespace RogoDigital.Lipsync
{
    public class LipSyncData : ScriptableObject
    {
    }

    public class LipSync : MonoBehaviour
    {
        public LipSyncData playingData { get; private set; }

        public void Play(LipSyncData data)
        {
            playingData = data;
        }
    }

    public class BlendSystem : MonoBehaviour
    {
        public bool isReady;

        public virtual void OnVariableChanged()
        {
        }
    }
}

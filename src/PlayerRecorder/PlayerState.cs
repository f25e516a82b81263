using UnityEngine;

namespace PlayerRecorder
{
    /// <summary>
    /// One recorded moment of a player: where the bike frame was, how it was turned, and when,
    /// in seconds from the start of its session.
    /// </summary>
    [System.Serializable]
    public class PlayerState
    {
        public Vector3 Position;
        public Quaternion Rotation = Quaternion.identity;
        public float TimeStamp;
    }
}

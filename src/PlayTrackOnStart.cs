/*
 * On Start, asks the Music singleton, when present, to play Track.
 */
using UnityEngine;

public class PlayTrackOnStart : MonoBehaviour
{
    public AudioClip Track;

    void Start()
    {
        if ( Singleton<Music>.Instance ) Singleton<Music>.Instance.PlayTrack(Track);
    }
}

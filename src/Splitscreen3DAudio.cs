using UnityEngine;

/// <summary>
/// Sets the volume of the audio source on its object.
/// </summary>
public class Splitscreen3DAudio : MonoBehaviour
{
    private float volume;

    public float Volume
    {
        get
        {
            return volume;
        }
        set
        {
            volume = value;
            GetComponent<AudioSource>().volume = value;
        }
    }
}

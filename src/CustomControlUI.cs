using UnityEngine;

/// <summary>
/// A level's own control hint, with one version for gamepads and one for the keyboard; the bike
/// selector shows the one that fits the player.
/// </summary>
public class CustomControlUI : MonoBehaviour
{
    public GameObject Gamepad;
    public GameObject Keyboard;
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One world of the game: its name, its level scenes in play order and the scene shown when a
/// grand prix through it ends.
/// </summary>
public class World : MonoBehaviour
{
    public string Name;
    public List<string> LevelNames = new List<string>();
    public string MatchEndScene;
}

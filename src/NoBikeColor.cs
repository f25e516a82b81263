/*
 * Declares an empty component that adds nothing beyond being attached to a GameObject.
 */
using UnityEngine;

public class NoBikeColor : MonoBehaviour { }

/*
 * Serializable holder for a scene name that converts implicitly to string. The conversion throws
 * on a null SceneField.
 */
using System;
using UnityEngine;

[Serializable]
public class SceneField : ISerializationCallbackReceiver
{
    [SerializeField, HideInInspector]
    private string sceneName = string.Empty;

    public static implicit operator string (SceneField sceneField)
    {
        return sceneField.sceneName;
    }

    public void OnBeforeSerialize() { }
    public void OnAfterDeserialize() { }
}

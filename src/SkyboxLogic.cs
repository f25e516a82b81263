/*
 * Before each camera draws it, slides to that camera's X and Z while keeping its own height.
 */
using UnityEngine;

public class SkyboxLogic : MonoBehaviour
{
    void OnWillRenderObject()
    {
        Vector3 pos = Camera.current.transform.position;
        pos.y = transform.position.y;
        transform.position = pos;
    }
}

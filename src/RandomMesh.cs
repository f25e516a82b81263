/*
 * On Start, replaces the MeshFilter's shared mesh with one picked at random from Meshes. An empty
 * array changes nothing.
 */
using UnityEngine;

public class RandomMesh : MonoBehaviour
{
    public Mesh[] Meshes;

    // Use this for initialization
    void Start()
    {
        if ( Meshes.Length == 0 ) return;

        Mesh mesh = Meshes[Random.Range(0, Meshes.Length)];

        GetComponent<MeshFilter>().sharedMesh = mesh;
    }
}

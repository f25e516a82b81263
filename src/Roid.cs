/*
 * Spawns a copy of LinePrefab as a child and, each frame, stretches it from this object toward
 * RoidTarget.Instance.
 */
using UnityEngine;

public class Roid : MonoBehaviour
{
    public GameObject LinePrefab;

    Transform line;

    // Use this for initialization
    void Start()
    {
        line = Instantiate(LinePrefab).transform;
        line.transform.SetParent(transform);
    }

    // Update is called once per frame
    void Update()
    {
        if ( RoidTarget.Instance != null )
        {
            Vector3 dir = RoidTarget.Instance.transform.position - transform.position;
            Vector3 point = transform.position + dir * 0.5f;

            line.position = point;
            line.LookAt(RoidTarget.Instance.transform);

            float distance = dir.magnitude;
            // The copy is centred halfway, faces the target, and has a Z scale of a quarter of the
            // distance, so objects 8 units apart give 2.
            line.localScale = new Vector3(1.0f, 1.0f, distance * 0.25f);
        }
    }
}

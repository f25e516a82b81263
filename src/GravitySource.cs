using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trigger field that pulls the GravityItems inside it toward its centre; the nearest source
/// of an item sets its up, pointing away from that centre.
/// </summary>
public class GravitySource : MonoBehaviour
{
    private List<GravityItem> items = new List<GravityItem>();

    void OnTriggerEnter(Collider other)
    {
        GravityItem item = other.GetComponent<GravityItem>();
        if (item != null)
        {
            items.Add(item);
            item.ActiveFieldCount++;
        }
    }

    void OnTriggerExit(Collider other)
    {
        GravityItem item = other.GetComponent<GravityItem>();
        if (item != null)
        {
            items.Remove(item);
            item.ActiveFieldCount--;

            // Another field the item is still in takes over on its next step.
            if (item.CurrentGravitySource == this)
            {
                item.CurrentGravitySource = null;
                item.CurrentDistance = Mathf.Infinity;
            }
            if (item.ActiveFieldCount == 0)
            {
                item.Up = Vector3.up;
            }
        }
    }

    void FixedUpdate()
    {
        // A body destroyed inside the field never reports leaving it.
        items.RemoveAll(item => item == null);
        foreach (GravityItem item in items)
        {
            Vector3 away = item.transform.position - transform.position;
            if (item.CurrentGravitySource == this || away.magnitude < item.CurrentDistance)
            {
                item.CurrentGravitySource = this;
                item.CurrentDistance = away.magnitude;
                item.Up = away.normalized;
                item.GetComponent<Rigidbody>().AddForce(-item.Up * Physics.gravity.magnitude * item.Multiplier, ForceMode.Acceleration);
            }
        }
    }
}

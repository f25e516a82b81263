/*
 * A timed level that keeps a lance on every active player's bike once the round has started.
 */
using UnityEngine;

public class LevelJoust : LevelTimed
{
    public GameObject LancePrefab;

    public override void LevelUpdate()
    {
        base.LevelUpdate();

        if(Singleton<Players>.Instance == null || !Singleton<Game>.Instance.RoundStarted)
        {
            return;
        }

        for (int i = 0; i < Singleton<Players>.Instance.ActivePlayerList.Count; i++)
        {
            Player player = Singleton<Players>.Instance.ActivePlayerList[i];
            if (player.Bike == null)
            {
                continue;
            }

            // A bike whose weapon attach point has no child gets a new lance there, held to the
            // bike's front body by a FixedJoint, so an emptied attach point is refilled on a later
            // update.
            if(player.Bike.WeaponAttachPoint.transform.childCount == 0)
            {
                GameObject newLance = Instantiate(LancePrefab);
                newLance.transform.SetParent(player.Bike.WeaponAttachPoint.transform);
                newLance.transform.localPosition = Vector3.zero;
                newLance.transform.localRotation = Quaternion.identity;
                player.Bike.Front.AddComponent<FixedJoint>().connectedBody = newLance.GetComponent<Rigidbody>();
            }
        }



    }
}

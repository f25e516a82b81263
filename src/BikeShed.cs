/*
 * Lists the bike and bobble-head prefabs that BikeSelector indexes into.
 */
using UnityEngine;

public class BikeShed : Singleton<BikeShed>
{
    public GameObject[] Bikes;
    public BobbleHead[] BobbleHeads;
}

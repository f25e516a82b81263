/*
 * Shows one bike at a time on a pedestal for a single player during bike selection. SetBike builds
 * the bike from BikeShed by wrapped index, pins it to a kinematic stand with soft joints, fills in
 * its name and description and recolours it. SelectLeft and SelectRight step through bikes,
 * SelectSpecial cycles bobble heads, and Choose hands the bike to the level. Start also lays out
 * the player's selector UI and subscribes to player and control changes; OnDestroy undoes this.
 * Player must be assigned before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BikeSelector : MonoBehaviour
{
    [SerializeField]
    Text NameUI;
    [SerializeField]
    Text DescriptionUI;

    public Player Player { get; set; }
    public int BikeIndex { get; private set; }

    GameObject currentBike;
    GameObject stand;
    /// <summary>
    /// -1 means no head. SelectSpecial steps it through -1, 0 … n-1 and back to -1.
    /// </summary>
    int currentBobbleHead = -1;
    /// <summary>
    /// Control hints moved into the shared selector UI, which OnDestroy removes because they do not
    /// belong to this object.
    /// </summary>
    List<GameObject> cleanupList = new List<GameObject>();

    void Start()
    {
        // Builds the first bike only if SetBike has not already done so.
        if (currentBike == null)
        {
            SetBike(BikeIndex);
        }

        Player.UI.BikeSelectorUI.gameObject.SetActive(true);

        UpdateUI();
        SplitscreenPlayer.OnPlayersChanged += UpdateUI;
        Player.ControlSchemeChanged += OnControlSchemeChange;

        // Also add the custom controls for the level
        if (Level.Current != null && Level.Current.CustomControls != null)
        {
            for (int i = 0; i < Level.Current.CustomControls.Count; i++)
            {
                CustomControlUI customControl = Level.Current.CustomControls[i];
                // Clones the level's template and moves its Gamepad and Keyboard children into the
                // panels. The emptied clone root is then destroyed, leaving the moved children
                // alive.
                customControl = Instantiate(customControl);
                
                customControl.Gamepad.transform.SetParent(Player.UI.BikeSelectorUI.ControlsGamepad.transform, false);
                customControl.Keyboard.transform.SetParent(Player.UI.BikeSelectorUI.ControlsKeyboard.transform, false);
                customControl.Gamepad.gameObject.SetActive(true);
                customControl.Keyboard.gameObject.SetActive(true);

                cleanupList.Add(customControl.Gamepad.gameObject);
                cleanupList.Add(customControl.Keyboard.gameObject);

                Destroy(customControl.gameObject);
            }
        }

        if (Player.IsKeyboardPlayer)
        {
            Player.UI.BikeSelectorUI.ControlsKeyboard.SetActive(true);
            Player.UI.BikeSelectorUI.ControlsGamepad.SetActive(false);
        }
        else
        {
            Player.UI.BikeSelectorUI.ControlsKeyboard.SetActive(false);
            Player.UI.BikeSelectorUI.ControlsGamepad.SetActive(true);
        }

        UpdateControlScheme(Player.ControlSchemeIndex);
    }

    void OnDestroy()
    {
        for (int i = 0; i < cleanupList.Count; i++)
        {
            if (cleanupList[i] != null)
            {
                Destroy(cleanupList[i]);
            }
        }
        cleanupList.Clear();

        SplitscreenPlayer.OnPlayersChanged -= UpdateUI;
        if (Player != null)
        {
            Player.ControlSchemeChanged -= OnControlSchemeChange;
        }

        if (Player != null && Player.UI.BikeSelectorUI != null)
        {
            Player.UI.BikeSelectorUI.gameObject.SetActive(false);
        }
    }

    void OnControlSchemeChange(int schemeIndex)
    {
        if (Player != null && Player.UI != null && Player.UI.BikeSelectorUI != null)
        {
            UpdateControlScheme(schemeIndex);

            // The trigger is set only once the animator is initialised.
            if (Player.UI.BikeSelectorUI.ControlsChangedAnimator.isInitialized)
            {
                Player.UI.BikeSelectorUI.ControlsChangedAnimator.SetTrigger("ControlsChanged");
            }
        }
    }

    void UpdateControlScheme(int schemeIndex)
    {
        if (Player != null && Player.UI != null && Player.UI.BikeSelectorUI != null)
        {
            // Every CycleObjects in the UI shows the entry for this scheme. schemeIndex must be a
            // valid index into ControlSchemeNames.
            CycleObjects [] cycleObjects = Player.UI.BikeSelectorUI.GetComponentsInChildren<CycleObjects>();
            for (int i = 0; cycleObjects != null && i < cycleObjects.Length; i++)
            {
                cycleObjects[i].SetIndex(schemeIndex);
            }
            Player.UI.BikeSelectorUI.ControlSchemeText.text = Player.ControlSchemeNames[schemeIndex];
        }
    }

    // Called whenver a player is added or removed. Update the layout for the selector screen.
    void UpdateUI()
    {
        if (Player != null)
        {
            SplitscreenPlayer sp = Player.GetComponent<SplitscreenPlayer>();
            // Single and bottom-left viewports anchor the controls bottom-left; other sides anchor
            // them bottom-right.
            if (sp.CurrentSide == SplitscreenPlayer.Side.Single || sp.CurrentSide == SplitscreenPlayer.Side.BottomLeft)
            {
                Player.UI.BikeSelectorUI.PositionControlsLeft();
            }
            else
            {
                Player.UI.BikeSelectorUI.PositionControlsRight();
            }
        }
    }

    public void SetBike(int index)
    {
        //edit bike index w/ wraparound
        if (index >= Singleton<BikeShed>.Instance.Bikes.Length)
            index = 0;
        else if (index < 0)
            index = Singleton<BikeShed>.Instance.Bikes.Length - 1;

        //destroy old bike
        if (currentBike)
            Destroy(currentBike);
        if (stand)
            Destroy(stand);

        BikeIndex = index;

        //add new bike
        currentBike = GameObject.Instantiate(Singleton<BikeShed>.Instance.Bikes[index]);
        currentBike.transform.parent = transform;
        currentBike.transform.localPosition = Vector3.zero;
        currentBike.transform.localRotation = Quaternion.identity;
        BikeController currentBikeController = currentBike.GetComponent<BikeController>();
        // Marks the bike as on display until Choose clears it.
        currentBikeController.InSelector = true;

        //set UI & layers
        NameUI.text = currentBikeController.Name;
        DescriptionUI.text = currentBikeController.Description;
        NameUI.gameObject.layer = LayerMask.NameToLayer(Player.ExclusiveLayerName);
        DescriptionUI.gameObject.layer = LayerMask.NameToLayer(Player.ExclusiveLayerName);

        //add "stand"
        stand = new GameObject("stand");
        stand.transform.parent = transform;
        stand.transform.position = currentBikeController.Frame.transform.position;
        Rigidbody standRigidbody = stand.AddComponent<Rigidbody>();
        standRigidbody.isKinematic = true;
        Rigidbody[] componentRigidbodys = currentBikeController.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < componentRigidbodys.Length; i++)
        {
            ConfigurableJoint cj = stand.AddComponent<ConfigurableJoint>();
            cj.connectedBody = componentRigidbodys[i];
            cj.autoConfigureConnectedAnchor = false;
            cj.anchor = stand.transform.InverseTransformPoint(componentRigidbodys[i].transform.position);
            cj.connectedAnchor = Vector3.zero;
            cj.xMotion = ConfigurableJointMotion.Limited;
            cj.yMotion = ConfigurableJointMotion.Free;
            cj.zMotion = ConfigurableJointMotion.Limited;
            SoftJointLimit jointLimit = cj.linearLimit;
            jointLimit.limit = .05f;
            cj.linearLimit = jointLimit;
            SoftJointLimitSpring jointLimitSpring = cj.linearLimitSpring;
            jointLimitSpring.damper = 1f;
            jointLimitSpring.spring = 1000;
            cj.linearLimitSpring = jointLimitSpring;
        }

        //randomize its colors, dumbass
        MeshRenderer[] renderers = currentBike.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in renderers)
        {
            if (renderer.GetComponent<NoBikeColor>() != null)
                continue;

            // Each material of every renderer without NoBikeColor gets a random colour from the
            // player's palette.
            for (int i = 0; i < renderer.materials.Length; i++)
                renderer.materials[i].color = Player.Colors[Random.Range(0, Player.Colors.Count)];
        }
        // One renderer picked from all of them, NoBikeColor ones included, gets the player's first
        // colour.
        renderers[Random.Range(0, renderers.Length)].material.color = Player.Colors[0];
    }

    public void SelectRight()
    {
        SetBike(BikeIndex + 1);
        Player.UI.BikeSelectorUI.SelectRight();
    }

    public void SelectLeft()
    {
        SetBike(BikeIndex - 1);
        Player.UI.BikeSelectorUI.SelectLeft();
    }

    /// <summary>
    /// Only bikes with a seat point take heads. The old head is removed before the next index is
    /// added; with 3 heads the cycle is none, 0, 1, 2, none.
    /// </summary>
    public void SelectSpecial()
    {
        BikeController bikeController = currentBike.GetComponent<BikeController>();
        if (bikeController.SeatAttachPoint != null)
        {
            // Delete old head.
            BobbleHead oldHead = bikeController.GetComponentInChildren<BobbleHead>();
            if (oldHead != null)
            {
                GameObject.Destroy(oldHead.gameObject);
            }

            // Add new head.
            currentBobbleHead++;
            if (currentBobbleHead >= Singleton<BikeShed>.Instance.BobbleHeads.Length)
            {
                currentBobbleHead = -1;
            }

            if (currentBobbleHead >= 0)
            {
                BobbleHead newHead = GameObject.Instantiate<BobbleHead>(Singleton<BikeShed>.Instance.BobbleHeads[currentBobbleHead]);
                newHead.transform.SetParent(bikeController.transform);
                newHead.transform.position = bikeController.SeatAttachPoint.position;
                // The head's root joint hangs on the frame body so it bobs with the bike.
                newHead.RootJoint.connectedBody = bikeController.Frame.GetComponent<Rigidbody>();
            }
        }
    }

    /// <summary>
    /// Moves the bike under the level root and drops the stand, so it rides freely and is returned
    /// to the caller.
    /// </summary>
    public GameObject Choose()
    {
        //move bike to level
        currentBike.transform.parent = Singleton<LevelController>.Instance.LevelRoot.transform;
        currentBike.GetComponent<BikeController>().InSelector = false;

        //remove stand
        if (stand)
            Destroy(stand);

        return currentBike;
    }
}

/*
 * Rotates the editor's selected object with the look axes, while a gimbal scaled to the object's
 * bounds shows the active axis pair. Enabling turns off the editor camera and makes the object's
 * rigidbodies kinematic; disabling restores both and resets the rotation to startRotation.
 * PlaceObject copies the current rotation into startRotation before requesting the selection tool,
 * so the new rotation survives that reset. Leaving any other way reverts it.
 */
using UnityEngine;
using Rewired;

public class WidgetRotate : Widget
{
	public enum RotateAxis
	{
		XY, ZY
	}
	
	public RotateAxis CurrentAxis;
	public float RotateSpeed = 30.0F;
	[SerializeField]
	private GameObject gimbleXY;
	[SerializeField]
	private GameObject gimbleZY;
	private Quaternion startRotation;
	
	/// <summary>
	/// Each rigidbody's kinematic flag before enabling, index-matched to rbs so OnDisable puts back
	/// exactly what was there.
	/// </summary>
	private bool[] kinematicStates;
	private Rigidbody[] rbs;
	
	public override bool CanBeActivated()
	{
		return Singleton<LevelEditor>.Instance.SelectedObject != null;
	}
	
	void OnEnable()
	{
		// Disable editor camera
		Singleton<LevelEditor>.Instance.EditorCamera.enabled = false;
		
		startRotation = Singleton<LevelEditor>.Instance.SelectedObject.transform.localRotation;
		
		rbs = Singleton<LevelEditor>.Instance.SelectedObject.GetComponentsInChildren<Rigidbody>();
		kinematicStates = new bool[rbs.Length];
		for (int i = 0; i < rbs.Length; ++i)
		{
			kinematicStates[i] = rbs[i].isKinematic;
			rbs[i].isKinematic = true;
		}
	}
	
	void OnDisable()
	{
		Singleton<LevelEditor>.Instance.EditorCamera.enabled = true;
		
		Singleton<LevelEditor>.Instance.SelectedObject.transform.localRotation = startRotation;
		
		gimbleXY.SetActive(false);
		gimbleZY.SetActive(false);
		
		for (int i = 0; i < rbs.Length; ++i)
		{
			rbs[i].isKinematic = kinematicStates[i];
		}
	}
	
	void Update()
	{
		GameObject activeObj = Singleton<LevelEditor>.Instance.SelectedObject;
		Bounds b = Singleton<LevelEditor>.Instance.SelectedObjectBounds;
		
		// Gimbal scale is the largest side of the bounds; a 2 x 4 x 1 box gives a scale of 4.
		float biggestAxis = Mathf.Max(b.size.x, b.size.y, b.size.z);
		
		if (CurrentAxis == RotateAxis.XY)
		{
			gimbleXY.SetActive(true);
			gimbleXY.transform.position = b.center;
			gimbleXY.transform.localRotation = activeObj.transform.localRotation;
			gimbleXY.transform.localScale = Vector3.one * biggestAxis;
			
			gimbleZY.SetActive(false);
		}
		else if (CurrentAxis == RotateAxis.ZY)
		{
			gimbleZY.SetActive(true);
			gimbleZY.transform.position = b.center;
			gimbleZY.transform.localRotation = activeObj.transform.localRotation;
			gimbleZY.transform.localScale = Vector3.one * biggestAxis;
			
			gimbleXY.SetActive(false);
		}
		
		for (int i = 0; i < Singleton<Players>.Instance.PlayerList.Length; ++i)
		{
			Rewired.Player player = Singleton<Players>.Instance.PlayerList[i].PlayerInput;
			
			if (player.GetButtonDown("PlaceObject"))
			{
				startRotation = Singleton<LevelEditor>.Instance.SelectedObject.transform.localRotation;
				Singleton<LevelEditor>.Instance.ActivateWidget(LevelEditor.LevelEditTool.Selection);
			}
			
			// Either cycle button toggles between the two axis pairs.
			if (player.GetButtonDown("NextObject") || player.GetButtonDown("PreviousObject"))
			{
				if (CurrentAxis == RotateAxis.XY)
				{
					CurrentAxis = RotateAxis.ZY;
				}
				else
				{
					CurrentAxis = RotateAxis.XY;
				}
			}
			
			float mouseX = player.GetAxis("CameraYaw");
			float mouseY = player.GetAxis("CameraPitch");
			
			// This player gave no look input, so skip to the next player and leave the object
			// unturned.
			if (Mathf.Abs(mouseX) < Mathf.Epsilon && Mathf.Abs(mouseY) < Mathf.Epsilon)
			{
				continue;
			}
			
			// Yaw turns about local Y in both modes; pitch turns about local X in XY mode and
			// local Z in ZY mode. At RotateSpeed 30, an axis value of 1 turns 30 degrees per
			// second.
			mouseX *= RotateSpeed;
			mouseY *= RotateSpeed;
			
			if (CurrentAxis == RotateAxis.XY)
			{
				Singleton<LevelEditor>.Instance.SelectedObject.transform.Rotate(mouseY * Time.deltaTime, mouseX * Time.deltaTime, 0.0F, Space.Self);
			}
			else if (CurrentAxis == RotateAxis.ZY)
			{
				Singleton<LevelEditor>.Instance.SelectedObject.transform.Rotate(0.0F, mouseX * Time.deltaTime, mouseY * Time.deltaTime, Space.Self);
			}
		}
	}
}

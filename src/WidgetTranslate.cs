using UnityEngine;

/// <summary>
/// Moves the selected object over the ground with look input, relative to the editor camera's
/// view. PlaceObject keeps the new position and returns to selection; leaving any other way
/// restores it.
/// </summary>
public class WidgetTranslate : Widget
{
	public float MoveSpeed = 10.0F;
	
	private Vector3 startPosition;
	
	public override bool CanBeActivated()
	{
		return Singleton<LevelEditor>.Instance.SelectedObject != null;
	}
	
	void OnEnable()
	{
		Singleton<LevelEditor>.Instance.EditorCamera.enabled = false;
		
		startPosition = Singleton<LevelEditor>.Instance.SelectedObject.transform.position;
	}
	
	void OnDisable()
	{
		Singleton<LevelEditor>.Instance.EditorCamera.enabled = true;
		
		// Confirming stores the new position first, so this restore leaves it in place.
		if (Singleton<LevelEditor>.Instance.SelectedObject != null)
		{
			Singleton<LevelEditor>.Instance.SelectedObject.transform.position = startPosition;
		}
	}
	
	void Update()
	{
		Transform selected = Singleton<LevelEditor>.Instance.SelectedObject.transform;
		Transform view = Singleton<LevelEditor>.Instance.EditorCamera.transform;
		
		// Flattened so the object stays at its height.
		Vector3 right = view.right;
		right.y = 0.0F;
		Vector3 forward = view.forward;
		forward.y = 0.0F;
		
		for (int i = 0; i < Singleton<Players>.Instance.PlayerList.Length; ++i)
		{
			Rewired.Player player = Singleton<Players>.Instance.PlayerList[i].PlayerInput;
			
			if (player.GetButtonDown("PlaceObject"))
			{
				startPosition = selected.position;
				Singleton<LevelEditor>.Instance.ActivateWidget(LevelEditor.LevelEditTool.Selection);
				return;
			}
			
			Vector3 move = right.normalized * player.GetAxis("CameraYaw") + forward.normalized * player.GetAxis("CameraPitch");
			selected.position += move * MoveSpeed * Time.deltaTime;
		}
	}
}

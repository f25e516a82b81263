using UnityEngine;

/// <summary>
/// Scales the selected object with look input: up or right grows it, down or left shrinks it.
/// PlaceObject keeps the new scale and returns to selection; leaving any other way restores it.
/// </summary>
public class WidgetScale : Widget
{
	public float ScaleSpeed = 1.0F;
	
	private Vector3 startScale;
	
	public override bool CanBeActivated()
	{
		return Singleton<LevelEditor>.Instance.SelectedObject != null;
	}
	
	void OnEnable()
	{
		Singleton<LevelEditor>.Instance.EditorCamera.enabled = false;
		
		startScale = Singleton<LevelEditor>.Instance.SelectedObject.transform.localScale;
	}
	
	void OnDisable()
	{
		Singleton<LevelEditor>.Instance.EditorCamera.enabled = true;
		
		// Confirming stores the new scale first, so this restore leaves it in place.
		if (Singleton<LevelEditor>.Instance.SelectedObject != null)
		{
			Singleton<LevelEditor>.Instance.SelectedObject.transform.localScale = startScale;
		}
	}
	
	void Update()
	{
		Transform selected = Singleton<LevelEditor>.Instance.SelectedObject.transform;
		
		for (int i = 0; i < Singleton<Players>.Instance.PlayerList.Length; ++i)
		{
			Rewired.Player player = Singleton<Players>.Instance.PlayerList[i].PlayerInput;
			
			if (player.GetButtonDown("PlaceObject"))
			{
				startScale = selected.localScale;
				Singleton<LevelEditor>.Instance.ActivateWidget(LevelEditor.LevelEditTool.Selection);
				return;
			}
			
			float amount = player.GetAxis("CameraPitch") + player.GetAxis("CameraYaw");
			selected.localScale *= 1.0F + amount * ScaleSpeed * Time.deltaTime;
		}
	}
}

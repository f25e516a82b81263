using UnityEngine;

/// <summary>
/// Selects the editor object that the editor camera aims at when PlaceObject is pressed; aiming
/// at nothing clears the selection.
/// </summary>
public class WidgetSelection : Widget
{
	private void Update()
	{
		for (int i = 0; i < Singleton<Players>.Instance.PlayerList.Length; ++i)
		{
			Rewired.Player player = Singleton<Players>.Instance.PlayerList[i].PlayerInput;
			
			if (player.GetButtonDown("PlaceObject"))
			{
				Transform view = Singleton<LevelEditor>.Instance.EditorCamera.transform;
				Ray ray = new Ray(view.position, view.forward);
				RaycastHit hit;
				GameObject selected = null;
				
				// Only the select boxes that CreateObject puts on the EditorSelection layer are hit.
				if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("EditorSelection")))
				{
					EditorObject editorObject = hit.transform.GetComponentInParent<EditorObject>();
					if (editorObject != null)
					{
						selected = editorObject.gameObject;
					}
				}
				
				Singleton<LevelEditor>.Instance.SelectedObject = selected;
			}
		}
	}
}

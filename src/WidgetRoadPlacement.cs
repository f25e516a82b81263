/*
 * On enable, clears the editor selection, switches to the placement tool and puts that tool into
 * road mode.
 */
using UnityEngine;


public class WidgetRoadPlacement : Widget
{
	private void OnEnable()
	{
		Singleton<LevelEditor>.Instance.SelectedObject = null;
		Singleton<LevelEditor>.Instance.ActivateWidget(LevelEditor.LevelEditTool.Placement);
		
		WidgetPlacement widget = Singleton<LevelEditor>.Instance.CurrentWidget as WidgetPlacement;
		widget.CurrentMode = WidgetPlacement.LevelEditMode.Roads;
	}

	private void OnDisable()
	{
	}
}

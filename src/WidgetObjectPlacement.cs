/*
 * On enable, clears the editor selection, switches to the placement tool and puts that tool into
 * object mode.
 */
using UnityEngine;

public class WidgetObjectPlacement : Widget
{
	private void OnEnable()
	{
		Singleton<LevelEditor>.Instance.SelectedObject = null;
		Singleton<LevelEditor>.Instance.ActivateWidget(LevelEditor.LevelEditTool.Placement);
		
		WidgetPlacement widget = Singleton<LevelEditor>.Instance.CurrentWidget as WidgetPlacement;
		widget.CurrentMode = WidgetPlacement.LevelEditMode.Objects;
	}

	private void OnDisable()
	{
	}
}

/*
 * Base for editor tools: the icon is shown when CanBeActivated returns true, which it always does
 * unless overridden.
 */
using UnityEngine;

using UnityEngine.UI;

public class Widget : MonoBehaviour
{
	public RectTransform IconUI;
	
	public virtual bool CanBeActivated()
	{
		return true;
	}
	
	public virtual void UpdateIconUI()
	{
		if (IconUI == null)
		{
			return;
		}
		
		if (CanBeActivated())
		{
			IconUI.gameObject.SetActive(true);
		}
		else
		{
			IconUI.gameObject.SetActive(false);
		}
	}
}

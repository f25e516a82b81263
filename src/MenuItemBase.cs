using UnityEngine;

/// <summary>
/// One item of a MenuItemSelector, shown through its own camera; the selector sets Selected and
/// calls SelectEnter when the item is chosen.
/// </summary>
public class MenuItemBase : MonoBehaviour
{
    public Camera Camera;
    public GameObject Border;
    public FullscreenShader DesaturateShaderOverride;
    public bool IsSelectable = true;
    public bool RemoveOnSelect;

    public bool Selected { get; set; }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    protected virtual void OnSelectEnter()
    {
    }

    public void SelectEnter()
    {
        OnSelectEnter();
    }
}

using UnityEngine;

/// <summary>
/// Base for menus: while this is the game's current menu selector, every player's menu buttons
/// call the Select methods.
/// </summary>
public class ListSelector : MonoBehaviour
{
    protected virtual void Update()
    {
        for (int i = 0; i < Players.Instance.PlayerList.Length; i++)
        {
            Rewired.Player input = Players.Instance.PlayerList[i].PlayerInput;

            // Checked for each player, since a selection may hand the menu over to another one.
            if (input == null || Game.Instance.CurrentMenuSelector != this)
            {
                continue;
            }

            if (input.GetButtonDown("Menu Up"))
            {
                SelectUp();
            }
            if (input.GetButtonDown("Menu Down"))
            {
                SelectDown();
            }
            if (input.GetButtonDown("Menu Left"))
            {
                SelectLeft();
            }
            if (input.GetButtonDown("Menu Right"))
            {
                SelectRight();
            }
            if (input.GetButtonDown("Menu Enter"))
            {
                SelectEnter();
            }
            if (input.GetButtonDown("Menu Back"))
            {
                SelectBack();
            }
            if (input.GetButtonUp("Menu Back"))
            {
                SelectBackReleased();
            }
        }
    }

    public virtual void SelectUp()
    {
    }

    public virtual void SelectDown()
    {
    }

    public virtual void SelectLeft()
    {
    }

    public virtual void SelectRight()
    {
    }

    public virtual void SelectEnter()
    {
    }

    public virtual void SelectBack()
    {
    }

    public virtual void SelectBackReleased()
    {
    }
}

/*
 * Points each active player toward this object when it is outside that player's view. Update keeps
 * one indicator per slot in indicators. It creates the indicator under the player's UI when needed
 * and destroys it once the slot number exceeds the active player count. OnDestroy removes any that
 * are left.
 */
using UnityEngine;

public class OffscreenIndicator : MonoBehaviour
{
    public RectTransform IndicatorUI;

    /// <summary>
    /// There is one slot per player, so players beyond the fourth get no indicator.
    /// </summary>
    private RectTransform[] indicators = new RectTransform[4];

    private void OnDestroy()
    {
        for (int i = 0; i < indicators.Length; i++)
        {
            if (indicators[i] != null)
            {
                Destroy(indicators[i].gameObject);
            }

            indicators[i] = null;
        }
    }

    private void Update()
    {
        if (Players.Instance == null)
        {
            return;
        }

        for (int i = 0; i < indicators.Length; i++)
        {
            if (i < Players.Instance.ActivePlayerList.Count)
            {
                var activePlayer = Players.Instance.ActivePlayerList[i];
                if (indicators[i] == null)
                {
                    indicators[i] = Instantiate(IndicatorUI);
                    indicators[i].transform.SetParent(activePlayer.UI.transform, false);
                }

                var position = activePlayer.Camera.WorldToViewportPoint(transform.position);
                bool active = false;
                if (position.z > 0f)
                {
                    if (position.x > 0f && position.x < 1f && position.y > 0f && position.y < 1f)
                    {
                        active = true;
                    }
                }
                else
                {
                    // A point behind the camera is pinned to the bottom centre of the screen.
                    position.x = 0.5f;
                    position.y = 0f;
                }

                // Half the indicator's size, as a fraction of a 1366×768 reference screen, so the
                // clamp keeps the whole indicator on screen. A 100-wide indicator at scale 1 gives
                // minX ≈ 0.037.
                float minX = indicators[i].sizeDelta.x / 1366f * 0.5f * indicators[i].transform.localScale.x;
                float minY = indicators[i].sizeDelta.y / 768f * 0.5f * indicators[i].transform.localScale.x;

                position.x = Mathf.Clamp(position.x, minX, 1f - minX);
                position.y = Mathf.Clamp(position.y, minY, 1f - minY);

                position.x *= 1366f;
                position.y *= 768f;

                // The indicator is shown only while the object is off screen and the player has a
                // bike.
                indicators[i].gameObject.SetActive(!active && activePlayer.Bike != null);
                indicators[i].anchoredPosition = new Vector2(position.x, position.y);
            }
            else if (indicators[i] != null)
            {
                Destroy(indicators[i].gameObject);
                indicators[i] = null;
            }
        }
    }
}

/*
 * Dims the back button's text and icon while pressed and restores full alpha on release; only
 * alpha changes, so each color keeps its RGB.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BackButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Alpha values used while pressed; release sets both back to 1.
    /// </summary>
    private const float TEXT_ALPHA = 0.705f;
    private const float ICON_ALPHA = 0.588f;

    [SerializeField]
    private Text text;
    [SerializeField]
    private Image icon;

	public void OnPointerDown(PointerEventData eventData)
    {
        Color color = text.color;
        color.a = TEXT_ALPHA;
        text.color = color;

        color = icon.color;
        color.a = ICON_ALPHA;
        icon.color = color;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Color color = text.color;
        color.a = 1.0f;
        text.color = color;

        color = icon.color;
        color.a = 1.0f;
        icon.color = color;
    }
}

/*
 * Runs a two-state button that swaps its Image sprite between selected and unselected. OnClick
 * flips the state, Awake sets the starting state from startSelected, and LoginScreen reads the
 * state through IsSelectd.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour
{
    private bool selected;

    [SerializeField]
    private Sprite selectedSprite;
    [SerializeField]
    private Sprite unselectedSprite;
    /// <summary>
    /// Awake fetches this from the same GameObject; if there is none, Select and Unselect still
    /// change the state without any visual change.
    /// </summary>
    private Image image;

    [SerializeField]
    private bool startSelected;

    void Awake()
    {
        image = GetComponent<Image>();

        if (startSelected)
            Select();
        else
            Unselect();
    }

    public void OnClick()
    {
        if (IsSelectd())
            Unselect();
        else
            Select();
    }

    public void Select()
    {
        selected = true;

        if (image != null)
            image.sprite = selectedSprite;
    }

    public void Unselect()
    {
        selected = false;

        if (image != null)
            image.sprite = unselectedSprite;
    }

    public bool IsSelectd()
    {
        return selected;
    }
}

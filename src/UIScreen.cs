using UnityEngine;

/// <summary>
/// Base of every screen. ScreenManager calls Init once, then Show and Hide by the screen's name.
/// </summary>
public class UIScreen : MonoBehaviour
{
    #region PUBLIC_METHODS
    public virtual void Init()
    {
        gameObject.SetActive(false);
    }

    public virtual void Show(IUIScreenParameter parameters = null)
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
    #endregion

    #region INPUT_RESOLVERS
    public virtual void OnBackButtonClick(bool deviceButton = false)
    {
        // A screen without a back action ignores the key.
    }
    #endregion
}

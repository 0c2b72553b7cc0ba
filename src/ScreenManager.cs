using UnityEngine;

/// <summary>
/// Sits on the canvas and shows its screens by name. A popup opens over the current screen; any
/// other screen hides the current one and takes its place.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    #region MEMBERS
    private static ScreenManager instance;

    private UIScreen[] screens;
    private UIScreen currentScreen;
    #endregion

    #region MONOBEHAVIORS
    protected void Awake()
    {
        instance = this;

        // true includes the screens that start hidden.
        screens = GetComponentsInChildren<UIScreen>(true);
        for (int index = 0; index < screens.Length; ++index)
        {
            screens[index].Init();
        }
    }

    private void Update()
    {
        // The device's back key goes to the current screen, not to a popup over it.
        if (Input.GetKeyDown(KeyCode.Escape) && currentScreen != null)
        {
            currentScreen.OnBackButtonClick(true);
        }
    }
    #endregion

    #region PUBLIC_METHODS
    public static void Show(string screenName, IUIScreenParameter parameter)
    {
        UIScreen screen = GetScreenByName(screenName);
        if (screen == null)
            return;

        if (!(screen is PopupScreen))
        {
            if (instance.currentScreen != null)
                instance.currentScreen.Hide();

            // Set before Show, so a screen that shows another one from its Show leaves that one current.
            instance.currentScreen = screen;
        }

        screen.Show(parameter);
    }

    public static void Hide(string screenName)
    {
        UIScreen screen = GetScreenByName(screenName);
        if (screen != null)
            screen.Hide();
    }

    public static UIScreen GetScreenByName(string screenName)
    {
        UIScreen[] screens = instance.screens;
        for (int index = 0; index < screens.Length; ++index)
        {
            if (screens[index].name == screenName)
                return screens[index];
        }

        Debug.LogWarning("[ScreenManager]: {GetScreenByName} Nenhuma tela encontrada com o nome " + screenName + ".");
        return null;
    }
    #endregion
}

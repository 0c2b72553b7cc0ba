/*
 * Runs the bottom navigation tabs: each handler shows its screen and marks its own button as
 * selected. The static selectedButton is shared by all instances, so only one tab has the red
 * background at a time. Clicking the tab that is already selected does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomMenuButton : MonoBehaviour
{
    private static Color RED = new Color(0.635f, 0.058f, 0.149f);

    [SerializeField]
    private Text title;
    [SerializeField]
    private Image background;
    [SerializeField]
    private bool startSelected;

    /// <summary>
    /// Shared across all tabs; SelectButton resets the previous one to default colors before taking
    /// its place.
    /// </summary>
    private static BottomMenuButton selectedButton;

    protected void Awake()
    {
        // A tab with startSelected selects itself on Awake; if several have it, the last one to
        // wake wins.
        if (startSelected)
            SelectButton();
    }

    public void OnListButtonClick()
    {
        if (selectedButton == this)
            return;

        MainScreen mainScreen = (MainScreen)ScreenManager.GetScreenByName("Main");
        // The list is set before Main is shown; the flag is false for the full list and true for
        // favorites.
        mainScreen.SetDiseaseList(DiseaseManager.GetDiseases(), false);
        ScreenManager.Show ("Main", null);
        SelectButton();
    }

    public void OnInformationButtonClick()
    {
        if (selectedButton == this)
            return;

        ScreenManager.Show("AppInformation", null);
        SelectButton();
    }

    public void OnFavoriteDiseasesButtonClick()
    {
        if (selectedButton == this)
            return;
        
        MainScreen mainScreen = (MainScreen)ScreenManager.GetScreenByName("Main");
        mainScreen.SetDiseaseList(DiseaseManager.GetFavoriteDiseases(), true);
        ScreenManager.Show("Main", null);
        SelectButton();
    }

    public void SelectButton()
    {
        if(selectedButton != null)
        {
            selectedButton.ShowDefault();
        }

        selectedButton = this;
        ShowSelected();
    }

    private void ShowDefault()
    {
        title.color = RED;
        background.color = Color.white;
    }

    private void ShowSelected()
    {
        title.color = Color.white;
        background.color = RED;
    }
}

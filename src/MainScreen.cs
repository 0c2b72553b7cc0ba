using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The disease list, whole or favourites only, with the DiseaseInfo panel that slides over it. A
/// paid disease opens only for a premium user.
/// </summary>
public class MainScreen : UIScreen
{
    #region MEMBERS
    private static MainScreen instance;

    [SerializeField]
    private DiseaseInfo diseaseInfo;
    [SerializeField]
    private GameObject list;
    [SerializeField]
    private Transform listContent;

    private List<DiseaseButton> diseaseButtons;
    private bool isFavoriteList;
    #endregion

    #region PUBLIC_METHODS
    public override void Init()
    {
        instance = this;
        diseaseButtons = new List<DiseaseButton>();

        diseaseInfo.Init();

        base.Init();
    }

    public override void Hide()
    {
        base.Hide();

        // Closes the panel without animation and uncovers the list, so the screen never reopens
        // with the panel over it.
        diseaseInfo.Hide(true);
        list.SetActive(true);
    }

    public void SetDiseaseList(List<Disease> diseases, bool isFavoriteList)
    {
        this.isFavoriteList = isFavoriteList;

        for (int index = 0; index < diseaseButtons.Count; ++index)
        {
            PoolManager.ReleaseObjectToPool(diseaseButtons[index]);
        }
        diseaseButtons.Clear();

        if (diseases == null)
            return;

        for (int index = 0; index < diseases.Count; ++index)
        {
            // A favourite whose disease was removed is null and is left out.
            if (diseases[index] != null)
            {
                DiseaseButton diseaseButton = (DiseaseButton)PoolManager.RequestObjectFromPool();
                diseaseButton.transform.SetParent(listContent);
                diseaseButton.SetDisease(diseases[index]);
                diseaseButtons.Add(diseaseButton);
            }
        }
    }
    #endregion

    #region CALLBACKS
    public static void OnDiseaseButtonClick(Disease disease)
    {
        if (disease.IsFree() || ApplicationManager.IsPremium())
        {
            instance.ShowDisease(disease);
        }
        else
        {
            // A purchase made from the popup opens the disease at once.
            PremiumPopupParameter premiumPopupParameter = new PremiumPopupParameter(true, () => instance.ShowDisease(disease), null);
            ScreenManager.Show("PremiumPopup", premiumPopupParameter);
        }
    }

    /// <summary>
    /// The panel covers the list once it is shown, so the list is hidden behind it.
    /// </summary>
    public static void OnDiseaseInfoCompleteShow()
    {
        instance.list.SetActive(false);
    }

    /// <summary>
    /// Called as the panel starts to hide. The favourites list is rebuilt, so a disease
    /// unfavourited in the panel leaves it.
    /// </summary>
    public static void OnDiseaseInfoHide()
    {
        instance.list.SetActive(true);

        if (instance.isFavoriteList)
            instance.SetDiseaseList(DiseaseManager.GetFavoriteDiseases(), true);
    }
    #endregion

    #region INPUT_RESOLVERS
    public override void OnBackButtonClick(bool deviceButton = false)
    {
        if (diseaseInfo.IsVisible() && !diseaseInfo.IsHiding())
        {
            diseaseInfo.Hide(false);
        }
        else if (deviceButton)
        {
            ScreenManager.Show("ExitAlert", null);
        }
    }
    #endregion

    private void ShowDisease(Disease disease)
    {
        diseaseInfo.SetDisease(disease);
        diseaseInfo.Show();
    }
}

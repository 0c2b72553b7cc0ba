/*
 * Runs the app-information screen: it builds a version line from stored preferences, shows the
 * buttons that fit the user's premium status, and opens external links or mail drafts. It also
 * drives the premium purchase, purchase restore and update-check flows. Most flows first show the
 * "Loading" screen, then call a manager whose success and failure callbacks end by showing this
 * screen again, often with an alert over it. The nested authors panel reports back through
 * OnAuthorInformationShow and OnAuthorInformationHide, which hide or restore the logo, title,
 * button container and version objects. Init must run before Show, because it resets the authors
 * panel and collects the button canvas groups.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class AppInformation : UIScreen
{
    /// <summary>
    /// OpenFacebookPage tries this app deep link first and falls back to FAN_PAGE_URL in the
    /// browser.
    /// </summary>
    private const string FACEBOOK_APP_FAN_PAGE_URL = "fb://page/000000000000000";
    private const string FAN_PAGE_URL = "https://www.facebook.com/pages/ExampleApp/000000000000000";
    private const string TEDMED_URL = "http://www.tedmed.com.br";
    /// <summary>
    /// Each mailto URL opens a mail draft with a percent-encoded subject already filled in.
    /// </summary>
    private const string DISEASE_SUGESTION_URL = "mailto:contato@mail.example?subject=Sugestao%20de%20doenca";
    private const string ERROR_REPORT_URL = "mailto:contato@mail.example?subject=Report%20de%20erro";
    private const string REVIEW_APP_URL = "market://details?id=com.example.app";

    #region MEMBERS
    [SerializeField]
    private Text versionField;

    [SerializeField]
    private AuthorsInformation authorsInformation;

    // Components //
    [SerializeField]
    private GameObject logo;
    [SerializeField]
    private GameObject appTitle;
    [SerializeField]
    private GameObject premiumButton;
    [SerializeField]
    private GameObject updateButton;
    [SerializeField]
    private GameObject restorePurchaseButton;
    [SerializeField]
    private GameObject promocodeButton;
    [SerializeField]
    private GameObject buttonsContainer;
    /// <summary>
    /// Holds the CanvasGroups of the direct children of buttonsContainer, filled by FindButtons;
    /// children without a CanvasGroup are left out.
    /// </summary>
    private List<CanvasGroup> buttons;
    [SerializeField]
    private GameObject appVersion;

    /// <summary>
    /// OnApplicationPause sets this flag, and OpenFacebookPage reads it after its one-second wait
    /// to tell whether the app lost focus.
    /// </summary>
    private bool leftApp;
    #endregion

    #region MONOBEHAVIORS
    #endregion

    #region PUBLIC_METHODS
    /// <summary>
    /// The authors panel's Init deactivates it, so the screen always starts with the panel closed.
    /// </summary>
    public override void Init()
    {
        // {LeftApp}
        leftApp = false;

        // {AuthorInformation}
        authorsInformation.Init();

        FindButtons();

        base.Init();
    }

    public override void Show(IUIScreenParameter parameters = null)
    {
        // For example, version 3, minor 2 and a non-empty date give "Versão 3.2 - Atualizado
        // <date>"; a null or empty date drops the suffix.
        string updateDate = PlayerPrefsManager.GetFormattedUpdateDate();
        int appVersion = PlayerPrefsManager.GetAppVersion();
        int appMinorVersion = PlayerPrefsManager.GetAppMinorVersion();
        if (updateDate != null && updateDate.Length > 0)
        {
            versionField.text = "Versão " + appVersion + "." + appMinorVersion + " - Atualizado " + updateDate;
        }
        else
        {
            versionField.text = "Versão " + appVersion + "." + appMinorVersion;
        }
        // The buttons are set before base.Show, so the right set is already active when the screen
        // appears.
        ShowButtons();

        base.Show();
    }

    public override void Hide()
    {
        base.Hide();

        HideButtons();

        // An instant hide closes the panel at once, so the next Show does not open with it still
        // visible; it also calls OnAuthorInformationHide, which restores the header objects.
        authorsInformation.Hide(true);
    }
    #endregion

    #region CALLBACKS
    #region BUTTONS
    public void OnPremiumButtonClick()
    {
        // Success and failure both lead back to this screen, whose Show re-reads IsPremium to pick
        // the buttons.
        PremiumPopupParameter premiumPopupParameter = new PremiumPopupParameter(false, OnBecamePremiumSuccessCallback, OnBecamePremiumFailCallback);
        ScreenManager.Show("PremiumPopup", premiumPopupParameter);
    }

    private void OnBecamePremiumSuccessCallback()
    {
        ScreenManager.Show("AppInformation", null);
    }

    private void OnBecamePremiumFailCallback()
    {
        ScreenManager.Show("AppInformation", null);
    }

    public void OnFaPageButtonClick()
    {
        Coroutiner.Start(OpenFacebookPage());
    }

    public void OnTedMedButtonClick()
    {
        Application.OpenURL(TEDMED_URL);
    }

    public void OnDiseaseSugestionButtonClick()
    {
        Application.OpenURL(DISEASE_SUGESTION_URL);
    }

    public void OnErrorReportButtonClick()
    {
        Application.OpenURL(ERROR_REPORT_URL);
    }

    public void OnAboutAuthorsButtonClick()
    {
        authorsInformation.Show();
    }

    public void OnReviewAppButtonClick()
    {
        Application.OpenURL(REVIEW_APP_URL);
    }

    public void OnUpdateAppButtonClick()
    {
        // The update flow shows Loading, then asks about the internet connection; confirming runs
        // a connectivity check, and cancelling re-shows this screen.
        ScreenManager.Show("Loading", null);
        InternetConnectionAlertParameter internetConnectionAlertParameter = new InternetConnectionAlertParameter(OnUseInternetConnectionConfirm, OnUseInternetConnectionCancel);
        ScreenManager.Show("InternetConnectionAlert", internetConnectionAlertParameter);
    }

    public void OnRestorePurchaseButtonClick()
    {
        ScreenManager.Show("Loading", null);
        // If the connectivity check succeeds, purchases are restored; if it fails, this screen is
        // re-shown with NoConnectionAlert over it.
        ApplicationManager.CheckConnectivity(OnRestorePurchaseCheckConnectivitySuccess, OnCheckConnectivityFail);
    }

    public void OnPromocodeButtonClick()
    {
        ScreenManager.Show("PromocodePopup", null);
    }

    public void OnClearMetaDataButtonClick()
    {
        // Clears all stored preferences and quits; nothing here restarts the app.
        PlayerPrefsManager.Clear();
        Application.Quit();
    }
    #endregion

    #region CALLBACKS
    private void OnRestorePurchaseCheckConnectivitySuccess(JSONNode data)
    {
        // OnRestorePurchaseComplete is passed for both of the last two callbacks, so either
        // outcome ends there and the result is judged only by IsPremium.
        InAppPurchaseManager.RestorePurchases(null, OnBecamePremiumFailCallback, OnRestorePurchaseComplete, OnRestorePurchaseComplete);
    }

    private void OnRestorePurchaseComplete()
    {
        // This screen is re-shown first, so the result alert opens on top of it.
        if (ApplicationManager.IsPremium())
        {
            OnBecamePremiumSuccessCallback();
            ScreenManager.Show("RestorePurchaseAlert", null);
        }
        else
        {
            OnBecamePremiumFailCallback();
            ScreenManager.Show("NoRestoredPurchaseAlert", null);
        }
    }

    private void OnUseInternetConnectionConfirm()
    {
        ApplicationManager.CheckConnectivity(OnUpdateCheckConnectivitySuccess, OnCheckConnectivityFail);
    }

    private void OnUseInternetConnectionCancel()
    {
        ScreenManager.Show("AppInformation", null);
    }

    private void OnUpdateCheckConnectivitySuccess(JSONNode data)
    {
        ApplicationManager.CheckForUpdates(OnCheckUpdateComplete, OnCheckUpdateFail);
    }

    /// <summary>
    /// This screen is shown before the alert, so the alert sits above it.
    /// </summary>
    private void OnCheckConnectivityFail(JSONNode data)
    {
        ScreenManager.Show("AppInformation", null);
        ScreenManager.Show("NoConnectionAlert", null);
    }
    #endregion
    #endregion

    #region INPUT_RESOLVERS
    /// <summary>
    /// A call not coming from the device button always hides the panel with animation. The device
    /// button hides it only while the panel is active and not already hiding, so repeated presses
    /// do not restart the animation.
    /// </summary>
    public override void OnBackButtonClick(bool deviceButton = false)
    {
        if (!deviceButton)
        {
            authorsInformation.Hide(false);
        }
        else if (authorsInformation.IsVisible() && !authorsInformation.IsHiding())
        {
            authorsInformation.Hide(false);
        }
    }
    #endregion

    #region AUTHOR_INFORMATION
    /// <summary>
    /// AuthorsInformation calls this when its slide-in finishes, leaving only the panel visible.
    /// </summary>
    public void OnAuthorInformationShow()
    {
        logo.SetActive(false);
        appTitle.SetActive(false);
        buttonsContainer.SetActive(false);
        appVersion.SetActive(false);
    }

    /// <summary>
    /// AuthorsInformation calls this at the start of every Hide, before any animation, so the
    /// header is back while the panel slides away.
    /// </summary>
    public void OnAuthorInformationHide()
    {
        logo.SetActive(true);
        appTitle.SetActive(true);
        buttonsContainer.SetActive(true);
        appVersion.SetActive(true);
    }
    #endregion

    #region UPDATE
    /// <summary>
    /// If an update exists, the alert's confirmation reloads the app; otherwise the confirmation
    /// just re-shows this screen.
    /// </summary>
    private void OnCheckUpdateComplete(bool updated)
    {
        UpdateAlertParameter updateAlertParameter = null;
        if (updated)
            updateAlertParameter = new UpdateAlertParameter(true, OnUpdateConfirmation);
        else
            updateAlertParameter = new UpdateAlertParameter(false, OnNoUpdateConfirmation);
        ScreenManager.Show("UpdateAlert", updateAlertParameter);
    }

    /// <summary>
    /// Loading is shown first, so the reload happens behind it.
    /// </summary>
    private void OnUpdateConfirmation()
    {
        // Show Loading //
        ScreenManager.Show("Loading", null);
        // Reload App //
        ApplicationManager.ReloadApp();
    }

    private void OnNoUpdateConfirmation()
    {
        ScreenManager.Show("AppInformation", null);
    }

    private void OnCheckUpdateFail()
    {
        ScreenManager.Show("AppInformation", null);
        ScreenManager.Show("NoConnectionAlert", null);
    }
    #endregion

    #region FACEBOOK_FAN_PAGE
    /// <summary>
    /// Clears leftApp, opens the app link, then waits one second of scaled time. If a pause arrived
    /// in that time, the flag is reset and nothing more happens; otherwise the browser URL is
    /// opened.
    /// </summary>
    private IEnumerator OpenFacebookPage()
    {
        // Open Facebook App //
        leftApp = false;
        Application.OpenURL(FACEBOOK_APP_FAN_PAGE_URL);

        yield return new WaitForSeconds(1f);

        // Open Browser //
        if (leftApp)
        {
            leftApp = false;
        }
        else
        {
            Application.OpenURL(FAN_PAGE_URL);
        }
    }

    /// <summary>
    /// Whenever Unity delivers this pause message, leftApp is set; OpenFacebookPage reads the flag.
    /// </summary>
    private void OnApplicationPause()
    {
        leftApp = true;
    }
    #endregion

    #region BUTTONS
    /// <summary>
    /// A premium user sees only the update button and a free user only the premium button; the
    /// restore and promocode buttons stay hidden in both cases.
    /// </summary>
    private void ShowButtons()
    {
        if (ApplicationManager.IsPremium())
        {
            premiumButton.SetActive(false);
            updateButton.SetActive(true);
            restorePurchaseButton.SetActive(false);
            promocodeButton.SetActive(false);
        }
        else
        {
            premiumButton.SetActive(true);
            updateButton.SetActive(false);
            restorePurchaseButton.SetActive(false);
            promocodeButton.SetActive(false);
        }
    }

    private void HideButtons()
    {
    }

    /// <summary>
    /// GetChild walks direct children only, so deeper descendants are never collected.
    /// </summary>
    private void FindButtons()
    {
        Transform buttonsTransform = buttonsContainer.transform;
        int childCount = buttonsTransform.childCount;
        buttons = new List<CanvasGroup>();

        for (int index = 0; index < childCount; ++index)
        {
            Transform buttonTransform = buttonsTransform.GetChild(index);
            CanvasGroup button = buttonTransform.GetComponent<CanvasGroup>();

            if (button != null)
                buttons.Add(button);
        }

        HideButtons();
    }
    #endregion
}

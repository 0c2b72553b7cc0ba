/*
 * Runs the first-run login. A user who is already registered or anonymous goes straight to the
 * Main screen. Otherwise Show displays Loading and checks connectivity: success sets isConnected
 * and shows "Login" again, which re-enters Show and now displays the form, while failure goes to
 * Main. E-mail login checks the address against a regex before registering with the server;
 * anonymous login first saves the anonymous flag and then registers with a null e-mail. Every
 * server outcome, success or failure, ends in GoToMainScreen.
 */
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class LoginScreen : UIScreen
{
    /// <summary>
    /// The address must match as a whole: a quoted or unquoted local part, '@', then either a
    /// bracketed dotted IP or a dotted domain name. The match ignores case.
    /// </summary>
    private const string EMAIL_VALIDATION_PATTERN = @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                                                @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

    #region MEMBERS
    [SerializeField]
    private InputField emailInput;
    [SerializeField]
    private ToggleButton receiveNewsToggleButton;

    /// <summary>
    /// Only the connectivity callbacks set this flag; once it is true, later calls to Show skip the
    /// check and display the form.
    /// </summary>
    private bool isConnected;
    #endregion

    #region MONOBEHAVIORS
    #endregion

    #region PUBLIC_METHODS
    public override void Show(IUIScreenParameter parameters = null)
    {
        // OnLoginComplete receives null data here and logs nothing, because one of these checks
        // already holds.
        if (PlayerPrefsManager.IsRegistered() || PlayerPrefsManager.IsAnonymous())
        {
            // Is Already Logged In -> Login //
            OnLoginComplete();
        }
        else if (isConnected)
        {
            base.Show();
        }
        else
        {
            // Show Loading //
            ScreenManager.Show("Loading", null);

            ApplicationManager.CheckConnectivity(OnCheckConnectivitySuccess, OnCheckConnectivityFail);
        }
    }
    #endregion

    #region CALLBACKS
    #region BUTTONS
    public void OnLoginButtonClick()
    {
        bool emailIsValid = false;

        string email = emailInput.text;
        // Whitespace-only input never reaches the regex and counts as invalid. The regex runs on
        // the untrimmed text, so surrounding spaces make an address fail.
        if (email.Trim().Length > 0)
            emailIsValid = Regex.IsMatch(email, EMAIL_VALIDATION_PATTERN, RegexOptions.IgnoreCase);

        if (emailIsValid)
        {
            // Show Loading //
            ScreenManager.Show("Loading", null);

            bool sendNewsletter = receiveNewsToggleButton.IsSelectd();

            ExecuteLogin(email, sendNewsletter);
        }
        else
        {
            ScreenManager.Show("InvalidEmailAlert", null);
        }
    }

    public void OnAnonymousLoginButtonClick()
    {
        // Show Loading //
        ScreenManager.Show("Loading", null);

        // The flag is saved before the request, so a response without an e-mail does not trigger
        // OnLoginComplete's warning.
        PlayerPrefsManager.SaveAsAnonymous();

        ExecuteLogin(null, false);
    }
    #endregion

    #region SERVER_REGISTER
    private void ExecuteLogin(string email, bool newsletter)
    {
        bool isPaidApp = PlayerPrefsManager.IsPaidApp();
        ServerRequester.Register(email, newsletter, isPaidApp, OnLoginComplete, OnLoginFail);
    }

    /// <summary>
    /// With data, a non-null e-mail read from the response is stored as the local registration.
    /// Without data, a warning is logged only if the user is neither registered nor anonymous. Both
    /// paths then go to Main.
    /// </summary>
    private void OnLoginComplete(JSONNode data = null)
    {
        if (data != null)
        {
            string email = data["email"];

            if (email != null)
                PlayerPrefsManager.Register(email);
            else
            {
                if (!PlayerPrefsManager.IsAnonymous())
                    Debug.LogWarning("[LoginScreen]: {OnLoginComplete} Nao foi possive cadastrar usuario localmente. E-mail é nulo.");
            }
        }
        else
        {
            if (!PlayerPrefsManager.IsRegistered() && !PlayerPrefsManager.IsAnonymous())
            {
                Debug.LogWarning("[LoginScreen]: {OnLoginComplete} Nao foi possivel cadastrar usuario localmente, pois nenhum dado foi recebido do servidor.");
            }
        }

        GoToMainScreen();
    }

    /// <summary>
    /// A failed registration still enters the app; nothing is stored locally.
    /// </summary>
    private void OnLoginFail(JSONNode data)
    {
        GoToMainScreen();
    }
    #endregion

    #region FACEBOOK_LOGIN
    /// <summary>
    /// Reuses the e-mail login path with the current newsletter toggle value.
    /// </summary>
    private void OnFacebookLoginComplete(string email)
    {
        bool sendNewsletter = receiveNewsToggleButton.IsSelectd();

        ExecuteLogin(email, sendNewsletter);
    }

    private void OnFacebookLoginFail()
    {
        GoToMainScreen();
    }

    private void OnFacebookLoginCanceled()
    {
        // Showing "Login" again returns the user to the form.
        ScreenManager.Show("Login", null);
    }
    #endregion

    private void GoToMainScreen()
    {
        // Show Loading //
        ScreenManager.Show("Loading", null);

        // Main is always opened with the full disease list, not the favorites.
        MainScreen mainScreen = (MainScreen)ScreenManager.GetScreenByName("Main");
        mainScreen.SetDiseaseList(DiseaseManager.GetDiseases(), false);
        ScreenManager.Show("Main", null);
    }
    #endregion

    #region CONNECTIVITY
    private void OnCheckConnectivitySuccess(JSONNode data)
    {
        isConnected = true;

        // Showing "Login" re-enters Show, which now takes the isConnected branch and displays the
        // form.
        ScreenManager.Show("Login", null);
    }

    private void OnCheckConnectivityFail(JSONNode data)
    {
        isConnected = false;

        GoToMainScreen();
    }
    #endregion
}

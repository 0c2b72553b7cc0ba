using SimpleJSON;
using UnityEngine;


/**
 * @class ApplicationManager
 * @brief Esta classe é responsável por inicializar e gerenciar as configurações, dados e controlers iniciais
 * do aplicativo a cada vez que for carregado.
 */
public class ApplicationManager : MonoBehaviour
{
    /* Constantes da classe. */
    public static readonly int DEFAULT_APP_VERSION = 1; // Versão padrão se caso não tenha baixado nenhum dado do servidor.
    /// <summary>
    /// Used when no version has been saved yet; any saved version takes precedence through
    /// PlayerPrefsManager.
    /// </summary>
    public static readonly int DEFAULT_APP_MINOR_VERSION = 6; // Versão padrão se caso não tenha baixado nenhum dado do servidor.
    private const int MAX_FRAME_RATE = 30;



    /* Variáveis para armazenar classes e funçoes de callback. São privadas e estáticas para que a String
     * e Texture2D possam ser carregadas/baixadas em qualquer instancia de classe a qualquer momento. */
    private static System.Action<bool> onUpdateLoadCompleteCallback;
    private static System.Action onUpdateLoadFailCallback;



    [SerializeField]
    private GameObject canvas; // Referencia ao maincanvas. Ao encerrar o aplicativo, ele desativa o mesmo o fecha.



    /* Métodos do ciclo de vida do Unity. */

    protected void Awake()
    {
        // Caps rendering at 30 frames per second, so the FPS counter should never show more than
        // about 30.
        Application.targetFrameRate = MAX_FRAME_RATE;

        // Must run before Start so that the premium flag and the cleared prefs are settled before
        // the loading screen shows and any data is loaded.
        UpdateApplicationMetaData();
    }

    protected void Start()
    {
        // Mostra a tela de carregamento e então inicia a aplicação.
        ScreenManager.Show("Loading", null);
        // Init loads the saved diseases and shows Login before the blacklist reply arrives, so a
        // blocked app can appear briefly before it quits.
        Init();
    }



    /* Métodos públicos estáticos de atualizações. */

    public static void CheckForUpdates(System.Action<bool> onCheckUpdateComplete, System.Action onCheckUpdateFail)
    {
        // Guarda referencias dos metodos de callback (chamar o método de atualização na classe que chamou).
        onUpdateLoadCompleteCallback = onCheckUpdateComplete;
        // These are static and are overwritten on each call, so if two update checks overlap, only
        // the last caller's callbacks are invoked.
        onUpdateLoadFailCallback     = onCheckUpdateFail;

        int appVersion      = GetAppVersion();
        int appMinorVersion = GetAppMinorVersion();

        // Com os meta dados da aplicação (versao atual), requisita ao servidor as doenças atualizadas/adicionadas e as removidas.
        ServerRequester.CheckForUpdates(appVersion, appMinorVersion, OnUpdateLoadComplete, OnUpdateLoadFail);
    }

    public static int GetAppVersion()
    {
        // Carrega a versao atual (int de 0 a INT_MAX).
        return PlayerPrefsManager.GetAppVersion();
    }

    public static int GetAppMinorVersion()
    {
        // Carrega a versao atual (int de 0 a INT_MAX).
        return PlayerPrefsManager.GetAppMinorVersion();
    }



    /* Métodos públicos estáticos para informações sobre o aplicativo e usuário. */

    public static void SetPremium(bool isPremium)
    {
        // Salva o flag de premium\free caso haja mudança.
        PlayerPrefsManager.SetPremium(isPremium);
    }

    public static bool IsPremium()
    {
        // Carrega o flag de premium\free em memoria.
        return PlayerPrefsManager.IsPremium();
    }



    /* Métodos públicos estáticos para realizar requisiçoes ao servidor sem tratamento especifico - cria padrao futuro caso necessite. */

    // Requisita ao servidor uma requisiçao sem parametros.
    public static void CheckConnectivity(System.Action<JSONNode> successCallback, System.Action<JSONNode> failCallback)
    {
        ServerRequester.CheckConnectivity(successCallback, failCallback);
    }



    /* Métodos privados de blacklisk. */

    // Requisita ao servidor se o app está na blacklist.
    private void CheckBlackList()
    {
        // The reply comes back asynchronously. Both handlers are instance methods and depend on
        // the canvas reference of this object.
        ServerRequester.CheckBlackList(OnCheckBlackListComplete, OnCheckBlackListFail);
    }

    // Método chamado quando a conexão é feita e o JSON é baixado com sucesso.
    private void OnCheckBlackListComplete(JSONNode data)
    {
        // Verifica se o JSON não veio vazio.
        if (data["blocked"] != null)
        {
            // Se estiver na lista, cancela qualquer ação e fecha o aplicativo.
            bool isInBlackList = data["blocked"].AsBool;
            // A missing "blocked" key leaves the saved flag as it is, so an empty reply neither
            // blocks nor unblocks the app.
            if (isInBlackList)
            {
                // Verifica se o app já estava na blacklist para evitar de salvar nos dados várias vezes.
                if (!PlayerPrefsManager.IsInBlackList())
                {
                    PlayerPrefsManager.SetBlackListFlag();
                }

                ForceQuit();
            }
            else if (PlayerPrefsManager.IsInBlackList())
            {
                // An explicit false from the server is the only thing that clears a saved block.
                PlayerPrefsManager.RemoveBlackListFlag();
            }
        }
    }

    private void OnCheckBlackListFail(JSONNode data)
    {
        // Se o usuário estiver na lista da blacklist, independente se tiver net ou n, fecha o aplicativo.
        if (PlayerPrefsManager.IsInBlackList())
        {
            // Without a connection, only a block saved earlier can close the app, so a device that
            // has never been blocked keeps running offline.
            ForceQuit();
        }
    }



    private void Init()
    {
        OnStartApp();

        // Verifica se o app está na lista da blacklist.
        CheckBlackList();
    }

    private void OnStartApp()
    {
        DiseaseManager.LoadFromDisk();
        DiseaseManager.LoadFavoriteDiseases();

        // Carrega a tela de login.
        ScreenManager.Show("Login", null);
    }

    // Método de callback chamado caso o download das atualizaçôes sejam bem sucedidos.
    private static void OnUpdateLoadComplete(JSONNode data)
    {
        // Verifica se o JSON não veio vazio.
        if (data != null)
        {
            // Flag caso haja mudança na lista de doenças (se caso nao tenha mudança, apenas atualiza a versao).
            bool hasUpdatedVersion = false;

            // Trata as doencas improprias para visualizacao apagando-as (seta diretamente no model e depois adaptar o model para a view atualizar caso seja necessario).
            if (data["removedDiseases"] != null)
            {
                // This cast assumes the node is an array. A non-array value here would throw
                // instead of being skipped.
                JSONArray removedDiseases = (JSONArray)data["removedDiseases"];
                if (removedDiseases.Count > 0)
                {
                    hasUpdatedVersion = true;

                    // Removals are applied before updates, so a disease that is both removed and
                    // updated in one reply ends up present.
                    DiseaseManager.OnDiseasesRemoved(removedDiseases);
                }
            }
            else // Warning caso não tenha vindo a lista de doenças removidas.
            {
                Debug.LogWarning("[ApplicationManager]: {OnUpdateLoadComplete} Lista de doenças removidas NAO foi recebida.");
            }

            // Atualiza as doenças (seta diretamente no model e depois adaptar o model para a view atualizar caso seja necessario).
            if (data["updatedDiseases"] != null)
            {
                JSONArray updatedDiseases = (JSONArray)data["updatedDiseases"];
                if (updatedDiseases.Count > 0)
                {
                    hasUpdatedVersion = true;

                    DiseaseManager.UpdateFromJSON(updatedDiseases);
                }
            }
            else // Warning caso não tenha vindo a lista de doenças adicionadas/editadas.
            {
                Debug.LogWarning("[ApplicationManager]: {OnUpdateLoadComplete} Lista de doenças adicionadas/editadas NAO foi recebida.");
            }

            // Trata meta dados das doenças, informações como data da ultima atualizaçao e a versao do aplicativo.
            if (data["meta"] != null)
            {
                JSONNode appMetaData = data["meta"];
                // The version is saved even when both lists are empty, so the next check asks only
                // for changes after this version.
                UpdateVersionMetaData(appMetaData);
            }
            else // Warning caso não tenha vindo os meta dados da versao atual do app.
            {
                Debug.LogWarning("[ApplicationManager]: {OnUpdateLoadComplete} Meta dados da versao do app NAO foram recebidos.");
            }

            // Chama o callback caso ocorra sem erro.
            if (onUpdateLoadCompleteCallback != null)
            {
                // Passa true caso houve alguma mudança na lista de doenças, caso contrário passar false e NÃO atualiza a lista.
                onUpdateLoadCompleteCallback(hasUpdatedVersion);
            }
        }
    }

    /// <summary>
    /// Reloading the whole scene discards every screen that was created, which avoids destroying
    /// them one by one.
    /// </summary>
    public static void ReloadApp()
    {
        // Recarrega o aplicativo (se quiser recarregar muitas telas, n esquecer de destuir elas OU usar este método).
        Application.LoadLevel("Main");
    }

    private static void UpdateVersionMetaData(JSONNode metaData)
    {
        // Carrega informações nova da versão baixada do servidor.
        int    appVersion      = metaData["version"].AsInt;
        int    appMinorVersion = metaData["minorVersion"].AsInt;
        // The update date is stored as the raw string from the server, with no parsing.
        string updateDate      = metaData["updateDate"].Value;

        // Salva as novas informações.
        PlayerPrefsManager.SaveAppVersion(appVersion);
        PlayerPrefsManager.SaveAppMinorVersion(appMinorVersion);
        PlayerPrefsManager.SaveUpdateDate(updateDate);
    }

    // Método de callback chamado caso o download das atualizaçôes falhem.
    private static void OnUpdateLoadFail(JSONNode data)
    {
        // Chama o callback caso ocorra algum erro.
        if (onUpdateLoadFailCallback != null)
        {
            // A failed update leaves the saved version untouched, so the next check asks again
            // from the same version.
            onUpdateLoadFailCallback();
        }
    }



    private void OnAppVersionLoadFail(JSONNode data)
    {
        // A failed version load falls back to the same path as a failed disease load, which starts
        // the app with whatever is on disk.
        OnDiseaseLoadFail(data);
    }



    private void OnDiseaseLoadComplete(JSONNode data)
    {
        // Verifica se o JSON não veio vazio.
        if (data != null)
        {
            // Acessa apenas o nodo do array de doenças.
            JSONArray jsonArray = (JSONArray)data["diseases"];
            // The diseases are loaded before the version is saved. If this throws, the old version
            // stays and the full download is retried.
            DiseaseManager.FromJSON(jsonArray, true);

            // Atualiza a versão para depois poder baixar atualizações das doencas.
            int appVersion      = data["version"].AsInt;
            int appMinorVersion = data["minorVersion"].AsInt;
            string updateDate   = data["updateDate"].Value;

            PlayerPrefsManager.SaveAppVersion(appVersion);
            PlayerPrefsManager.SaveAppMinorVersion(appMinorVersion);
            PlayerPrefsManager.SaveUpdateDate(updateDate);

            // Inicia o app.
            OnStartApp();
        }
    }

    private void OnDiseaseLoadFail(JSONNode data)
    {
        // Inicia o app.
        OnStartApp();
    }



    /* Método, metodo de meta dados, temporario, apenas para adaptaçao para versao paga. */
    private static void UpdateApplicationMetaData()
    {
        // Atualiza os dados da aplicação caso a mesma seja antiga (trata da mudança das offlines premium para free)
        if (!PlayerPrefsManager.IsPremiumBuild())
        {
            // A device without the premium-build flag is treated as an install from before the
            // premium model, and its prefs are wiped.
            Debug.Log("[ApplicationManager]: {UpdateApplicationMetaData} Versao NAO compativel com novo modelo de negocio. Atualizando meta dados...");

            if (PlayerPrefsManager.HasSavedDiseases())
            {
                // Saved diseases on such a device show it was bought under the old model, so it is
                // marked premium and paid after the clear.
                Debug.Log("[ApplicationManager]: {UpdateApplicationMetaData} Sua aplicaçao foi COMPRADA antes do novo modelo de negocio.");
                // The clear runs before the new flags are set, otherwise it would erase them as
                // well.
                PlayerPrefsManager.Clear();
                SetPremium(true);
                PlayerPrefsManager.SetAsPaidApp();
                PlayerPrefsManager.SetAsPremiumBuild();
            }
            else
            {
                PlayerPrefsManager.Clear();
                SetPremium(false);
                // The premium-build flag is set on both branches, so this migration runs at most
                // once per install.
                PlayerPrefsManager.SetAsPremiumBuild();  
            }
        }
        else
        {
            Debug.Log("[ApplicationManager]: {UpdateApplicationMetaData} Versao compativel com novo modelo de negocio.");
        }

        Debug.Log("<color=blue>Bem vindo ao novo SOS Tratamentos.</color>. Premium: " + (IsPremium() ? "<color=green>SIM</color>" : "<color=red>NAO</color>"));
    }



    private void ForceQuit()
    {
        if (canvas != null)
        {
            // Hiding the canvas first stops the UI from staying usable while Application.Quit
            // takes effect. It is skipped on platforms where Quit is ignored.
            canvas.SetActive(false);
        }

        Application.Quit();
    }
}

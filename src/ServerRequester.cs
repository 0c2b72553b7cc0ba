/*
 * Each public method builds only the path and query string, and Request puts the base address in
 * front and runs the call on Coroutiner, so the reply still reaches static callers and screens
 * that may hide first. The base address is read again for every request, so a change to SERVER_URL
 * applies from the next call on.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Requests to the app's server, at the address in the environment variable SERVER_URL. Each runs
/// as a coroutine; a reply is parsed and handed to the success callback, and a failed request
/// calls the fail callback with null.
/// </summary>
public class ServerRequester
{
    private const string DEFAULT_SERVER_URL = "http://localhost:5080/";

    #region PUBLIC_METHODS
    public static void CheckConnectivity(Action<JSONNode> successCallback, Action<JSONNode> failCallback)
    {
        Request("connectivity", successCallback, failCallback);
    }

    public static void CheckBlackList(Action<JSONNode> successCallback, Action<JSONNode> failCallback)
    {
        // The device id is escaped so a character such as a space or an ampersand cannot break the
        // query.
        Request("blacklist?device=" + Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier), successCallback, failCallback);
    }

    /// <summary>
    /// A null email registers an anonymous user.
    /// </summary>
    public static void Register(string email, bool newsletter, bool isPaidApp, Action<JSONNode> successCallback, Action<JSONNode> failCallback)
    {
        // C# writes the bools as "True" or "False", e.g. "register?newsletter=True&paid=False".
        string query = "register?newsletter=" + newsletter + "&paid=" + isPaidApp;
        // For an anonymous user the email parameter is left out entirely.
        if (email != null)
            query += "&email=" + Uri.EscapeDataString(email);

        Request(query, successCallback, failCallback);
    }

    public static void CheckForUpdates(int version, int minorVersion, Action<JSONNode> successCallback, Action<JSONNode> failCallback)
    {
        Request("updates?version=" + version + "&minorVersion=" + minorVersion, successCallback, failCallback);
    }

    public static void SaveAsPremium()
    {
        // With no callbacks the reply is dropped, and a failure is only logged.
        Request("premium?device=" + Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier), null, null);
    }
    #endregion

    private static void Request(string query, Action<JSONNode> successCallback, Action<JSONNode> failCallback)
    {
        string serverUrl = Environment.GetEnvironmentVariable("SERVER_URL") ?? DEFAULT_SERVER_URL;
        if (!serverUrl.EndsWith("/"))
            serverUrl += "/";

        Coroutiner.Start(RequestRoutine(serverUrl + query, successCallback, failCallback));
    }

    private static IEnumerator RequestRoutine(string url, Action<JSONNode> successCallback, Action<JSONNode> failCallback)
    {
        WWW request = new WWW(url);
        // The coroutine resumes once the download has finished or failed.
        yield return request;

        // Success is judged only by an empty error, and the body is then parsed as JSON whatever
        // its status.
        if (string.IsNullOrEmpty(request.error))
        {
            if (successCallback != null)
                successCallback(JSON.Parse(request.text));
        }
        else
        {
            Debug.LogWarning("[ServerRequester]: {RequestRoutine} Falha na requisiçao " + url + ": " + request.error);
            // The fail callback gets null, not the error text, which appears only in the log.
            if (failCallback != null)
                failCallback(null);
        }
    }
}

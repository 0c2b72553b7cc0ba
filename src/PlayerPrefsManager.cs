/*
 * Keeps app state in Unity PlayerPrefs under fixed string keys. It stores app version numbers, the
 * last update date in two forms, one text record per disease, the comma-separated list of saved
 * disease ids, favorites, registration and anonymous status, and several on/off flags. Flags are
 * stored as int 1. The anonymous marker is a float. Readers return a default, false or null when a
 * key is absent.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJSON;

public class PlayerPrefsManager {

    private static string APP_VERSION_KEY = "appversion";
    private static string APP_MINOR_VERSION_KEY = "appminorversion";

    private static string UPDATE_DATE_KEY = "updatedate";
    private static string UPDATE_DATETIME_KEY = "updatedatetime";

    private static string DISEASES_ID_KEY = "diseasesid";
    private static string DISEASE_KEY = "disease";

    private static string FAVORITE_DISEASES_KEY = "favorite_diseases";

    private static string REGISTERED_EMAIL = "registered_email";
    private static string ANONYMOUS_USER = "anonymous_user";
    private static string PREMIUM = "premium";

    private static string PAID_APP = "paid_app";
    private static string BLACK_LIST = "thecakeisalie";
    private static string PREMIUM_BUILD = "premium_build";

    public static void SetAsPremiumBuild()
    {
        PlayerPrefs.SetInt(PREMIUM_BUILD, 1);
    }

    /// <summary>
    /// The HasKey check comes first and only an exact stored 1 counts as true, so 0 or any other
    /// value reads as false.
    /// </summary>
    public static bool IsPremiumBuild()
    {
        if (PlayerPrefs.HasKey(PREMIUM_BUILD))
        {
            int value = PlayerPrefs.GetInt(PREMIUM_BUILD, 0);
            return value == 1;
        }
        return false;
    }

    public static void SetAsPaidApp()
    {
        PlayerPrefs.SetInt(PAID_APP, 1);
    }

    public static bool IsPaidApp()
    {
        if (PlayerPrefs.HasKey(PAID_APP))
        {
            int value = PlayerPrefs.GetInt(PAID_APP, 0);
            return value == 1;
        }
        return false;
    }

    public static void SaveAppVersion(int version)
    {
        PlayerPrefs.SetInt(APP_VERSION_KEY, version);
    }

    public static int GetAppVersion()
    {
        // Falls back to the ApplicationManager default when no version has been saved yet.
        return PlayerPrefs.GetInt(APP_VERSION_KEY, ApplicationManager.DEFAULT_APP_VERSION);
    }

    public static void SaveAppMinorVersion(int minorVersion)
    {
        PlayerPrefs.SetInt(APP_MINOR_VERSION_KEY, minorVersion);
    }

    public static int GetAppMinorVersion()
    {
        return PlayerPrefs.GetInt(APP_MINOR_VERSION_KEY, ApplicationManager.DEFAULT_APP_MINOR_VERSION);
    }

    /// <summary>
    /// The raw string is stored before parsing. If DateTime.Parse throws on an unreadable string,
    /// the full value is already saved but the short form is not updated.
    /// </summary>
    public static void SaveUpdateDate(string updateDate)
    {
        PlayerPrefs.SetString(UPDATE_DATETIME_KEY, updateDate);

        DateTime date = DateTime.Parse(updateDate);
        // MM/yy gives a two-digit month and year. The slash is replaced by the current culture's
        // date separator.
        updateDate = string.Format("{0:MM/yy}", date);
        PlayerPrefs.SetString(UPDATE_DATE_KEY, updateDate);
    }

    public static string GetFormattedUpdateDate()
    {
        return PlayerPrefs.GetString(UPDATE_DATE_KEY);
    }

    public static DateTime GetUpdateDate()
    {
        string updateDateTime = PlayerPrefs.GetString(UPDATE_DATETIME_KEY);
        // GetString yields an empty string for a missing key, so an unsaved date returns
        // DateTime.MinValue instead of parsing.
        if (updateDateTime.Length > 0 && updateDateTime != null)
        {
            return DateTime.Parse(updateDateTime);
        }
        return DateTime.MinValue;
    }

    public static void SaveDisease(int id, string name, string description, bool isFree)
    {
        // Fields are joined with '¬', and isFree is written as True or False, which bool.Parse
        // reads back. A name or description containing '¬' would shift the fields on reading.
        string disease = id + "¬" + name + "¬" + description + "¬" + isFree;
        PlayerPrefs.SetString(DISEASE_KEY + id, disease);
    }

    public static void RemoveDisease(int id)
    {
        string diseaseKey = DISEASE_KEY + id;
        if (PlayerPrefs.HasKey(diseaseKey))
        {
            PlayerPrefs.DeleteKey(diseaseKey);
        }
    }

    /// <summary>
    /// A missing key gives an empty string, which splits into one element. That fails the Length
    /// &gt; 3 check, so the method returns null. Extra separators still pass the check, and fields
    /// past index 3 are ignored.
    /// </summary>
    public static Disease GetDisease(int id)
    {
        string diseaseSaved = PlayerPrefs.GetString(DISEASE_KEY + id);
        if (diseaseSaved != null)
        {
            string[] diseaseInfo = diseaseSaved.Split('¬');
            if (diseaseInfo != null && diseaseInfo.Length > 3)
            {
                string name = diseaseInfo[1];
                string description = diseaseInfo[2];
                bool isFree = bool.Parse(diseaseInfo[3]);

                if (name != null && description != null)
                {
                    return new Disease(id, name, description, isFree);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Ids keep the list's order.
    /// </summary>
    public static void SaveDiseasesId(List<Disease> diseases)
    {
        List<int> ids = new List<int>();
        int length = diseases.Count;
        for (int i = 0; i < length; i++)
        {
            ids.Add(diseases[i].GetId());
        }
        SaveDiseasesId(ids);
    }

    /// <summary>
    /// For example, ids 3, 7 and 12 become "3,7,12". An empty list deletes the key, so
    /// GetDiseasesId later returns null instead of parsing an empty string.
    /// </summary>
    public static void SaveDiseasesId(List<int> diseasesIds)
    {
        string diseases = string.Empty;

        int length = diseasesIds.Count;
        for (int i = 0; i < length; i++)
        {
            diseases += diseasesIds[i].ToString();
            if (i < length - 1)
                diseases += ",";
        }

        if (diseases.Length > 0)
        {
            PlayerPrefs.SetString(DISEASES_ID_KEY, diseases);
        }
        else
        {
            PlayerPrefs.DeleteKey(DISEASES_ID_KEY);
        }
    }

    /// <summary>
    /// Starts from an empty list when none is saved. Ids that are not present are skipped.
    /// List.Remove drops only the first occurrence of a duplicate id. Saving an emptied list
    /// deletes the key.
    /// </summary>
    public static void RemoveFromDiseasesIds(JSONArray diseasesIdsToRemove)
    {
        List<int> diseasesIds = GetDiseasesId() ?? new List<int>();

        int length = diseasesIdsToRemove.Count;
        int diseaseIdToRemove;
        for (int i = 0; i < length; i++)
        {
            diseaseIdToRemove = diseasesIdsToRemove[i].AsInt;

            if (diseasesIds.Contains(diseaseIdToRemove))
            {
                diseasesIds.Remove(diseaseIdToRemove);
            }
        }

        SaveDiseasesId(diseasesIds);
    }

    public static bool HasSavedDiseases()
    {
        List<int> diseasesId = GetDiseasesId();
        if (diseasesId != null && diseasesId.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns null when nothing is saved. int.Parse throws if any comma-separated piece is not a
    /// number.
    /// </summary>
    public static List<int> GetDiseasesId()
    {
        string diseases = PlayerPrefs.GetString(DISEASES_ID_KEY);
        if (diseases != null && diseases.Length > 0)
        {
            string[] diseasesIds = diseases.Split(',');
            List<int> ids = new List<int>();
            int length = diseasesIds.Length;
            for (int j = 0; j < length; j++)
            {
                ids.Add(int.Parse(diseasesIds[j]));
            }

            return ids;
        }
        return null;
    }

    public static string GetFavoriteDiseasesIdList()
    {
        return PlayerPrefs.GetString(FAVORITE_DISEASES_KEY);
    }

    /// <summary>
    /// Unlike the id list, an empty favorites list is stored as an empty string rather than
    /// deleted. For example, ids 4 and 9 become "4,9".
    /// </summary>
    public static void SaveFavoriteDiseases(List<Disease> diseases)
    {
        string favs = string.Empty;

        for (int i = 0; i < diseases.Count; i++)
        {
            if (i < diseases.Count - 1)
            {
                favs += diseases[i].GetId() + ",";
            } else
            {
                favs += diseases[i].GetId();
            }
        }

        PlayerPrefs.SetString(FAVORITE_DISEASES_KEY, favs);
    }

    /// <summary>
    /// DeleteAll removes every PlayerPrefs key, including any written outside this class.
    /// </summary>
    public static void Clear()
    {
        PlayerPrefs.DeleteAll();
    }

	/// <summary>
	/// Registration depends on the email key existing. GetString does not return null, so any
	/// stored value, even an empty one, counts as registered.
	/// </summary>
	public static bool IsRegistered()
    {
        if(PlayerPrefs.HasKey(REGISTERED_EMAIL))
        {
            string registeredEmail = GetRegisteredEmail();

            if(registeredEmail != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Register writes 0, SaveAsAnonymous writes 1 and ClearRegisteredUser deletes the key, so a
    /// missing key means not anonymous.
    /// </summary>
    public static bool IsAnonymous()
    {
        if (PlayerPrefs.HasKey(ANONYMOUS_USER))
        {
            bool isAnonymous = PlayerPrefs.GetFloat(ANONYMOUS_USER) == 1 ? true : false;
            return isAnonymous;
        }
        return false;
    }

	public static void Register(string email)
    {
        PlayerPrefs.SetString(REGISTERED_EMAIL, email);
        PlayerPrefs.SetFloat(ANONYMOUS_USER, 0);
    }

    public static void ClearRegisteredUser()
    {
        PlayerPrefs.DeleteKey(REGISTERED_EMAIL);
        PlayerPrefs.DeleteKey(ANONYMOUS_USER);
    }

    public static void SaveAsAnonymous()
    {
        PlayerPrefs.SetFloat(ANONYMOUS_USER, 1);
    }

    public static string GetRegisteredEmail()
    {
        return PlayerPrefs.GetString(REGISTERED_EMAIL);
    }

    public static void SetPremium(bool isPremium)
    {
        PlayerPrefs.SetInt(PREMIUM, isPremium ? 1 : 0);
    }

    public static bool IsPremium()
    {
        if(PlayerPrefs.HasKey(PREMIUM))
        {
            int isPremium = PlayerPrefs.GetInt(PREMIUM, 0);
            return isPremium == 1;
        }
        return false;
    }
    
    /// <summary>
    /// Same pattern as the other flags: true only for a stored 1. RemoveBlackListFlag deletes the
    /// key instead of writing 0.
    /// </summary>
    public static bool IsInBlackList()
    {   
        if (PlayerPrefs.HasKey(BLACK_LIST))
        {
            bool isInBlackList = PlayerPrefs.GetInt(BLACK_LIST, 0) == 1 ? true : false;
            return isInBlackList;
        }
        return false;
    }

    public static void SetBlackListFlag()
    {
        PlayerPrefs.SetInt(BLACK_LIST, 1);
    }
    
    public static void RemoveBlackListFlag()
    {
        PlayerPrefs.DeleteKey(BLACK_LIST);
    }
}

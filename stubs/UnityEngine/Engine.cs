// Stand-in for the Unity engine: values, attributes and the static services the app calls
// (Application, Debug, Input, Time, PlayerPrefs kept in a file, SystemInfo and WWW over real HTTP).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white
        {
            get { return new Color(1f, 1f, 1f); }
        }

        public static Color red
        {
            get { return new Color(1f, 0f, 0f); }
        }

        public static Color blue
        {
            get { return new Color(0f, 0f, 1f); }
        }

        /// <summary>
        /// Gives hex such as #FF0000FF for red, where Unity's Color.ToString gives the RGBA(1.000,
        /// 0.000, 0.000, 1.000) form.
        /// </summary>
        public override string ToString()
        {
            return "#" + Channel(r) + Channel(g) + Channel(b) + Channel(a);
        }

        private static string Channel(float value)
        {
            return ((int)Math.Round(value * 255f)).ToString("X2");
        }
    }

    /// <summary>
    /// Art is not part of the scripts: a sprite is its name only.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        /// <summary>
        /// The key argument is ignored: any key reads the player's back-key flag, whereas Unity
        /// reports a press of the given key.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return Player.backKeyDown;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Starts at 30 in this stub, while in Unity the default is -1, meaning the platform's own
        /// rate.
        /// </summary>
        public static int targetFrameRate = 30;

        /// <summary>
        /// Only sets a flag for the player to read, while a built Unity application closes.
        /// </summary>
        public static void Quit()
        {
            Player.hasQuit = true;
        }

        public static void OpenURL(string url)
        {
            // Prints the URL instead of opening it in a browser as Unity does.
            Console.WriteLine("OpenURL: " + url);
        }

        public static void LoadLevel(string name)
        {
            Player.sceneToLoad = name;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Stable for this machine, as a phone's id is for the phone.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
        }
    }

    /// <summary>
    /// A GET request; a coroutine that yields it resumes once it is done.
    /// </summary>
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(8) };
        private readonly Task request;

        public string text { get; private set; }
        public string error { get; private set; }

        public WWW(string url)
        {
            request = Fetch(url);
        }

        public bool isDone
        {
            get { return request.IsCompleted; }
        }

        internal void Wait(TimeSpan timeout)
        {
            request.Wait(timeout);
        }

        private async Task Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception exception)
            {
                error = exception.Message;
            }
        }
    }

    /// <summary>
    /// Kept in a JSON file so it lasts between runs. The file is the setting PlayerPrefs.path, from
    /// the environment variable PLAYER_PREFS, by default PlayerPrefs.json in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string path = Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? "PlayerPrefs.json";

        private static Dictionary<string, string> values;
        private static string loadedPath;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedPath != path)
                {
                    loadedPath = path;
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value = Get(key, "i:");
            return value != null ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "f:" + value.ToString(CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string value = Get(key, "f:");
            return value != null ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, "s:" + value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "s:") ?? defaultValue;
        }

        // A value read as another type than it was saved as gives the default, as in Unity.
        private static string Get(string key, string typePrefix)
        {
            string value;
            if (Values.TryGetValue(key, out value) && value.StartsWith(typePrefix))
                return value.Substring(typePrefix.Length);
            return null;
        }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        /// <summary>
        /// The whole store is written to disk on each change, while Unity keeps changes in memory
        /// until PlayerPrefs.Save is called or the application quits.
        /// </summary>
        private static void Save()
        {
            File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }
    }
}

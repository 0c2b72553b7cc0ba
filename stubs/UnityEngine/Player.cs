// Stand-in for the Unity player (the host's part): scenes, the lifecycle of MonoBehaviours, the
// frame loop with coroutines, typed commands in place of touches, and a text view of the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        private const float MAX_SETTLE_SECONDS = 10f;

        private class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitFor;
            public float resumeAt;
        }

        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static float gameTime;

        internal static int loading;
        internal static bool backKeyDown;
        internal static bool hasQuit;
        internal static string sceneToLoad;
        private static bool sceneLoaded;

        public static bool HasQuit
        {
            get { return hasQuit; }
        }

        /// <summary>
        /// Names a scene; build makes its objects in code, in place of a scene file.
        /// </summary>
        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Loads the scene, runs frames until nothing is pending and returns the screen.
        /// </summary>
        public static string Start(string sceneName)
        {
            hasQuit = false;
            gameTime = 0f;
            LoadScene(sceneName);
            return Settle();
        }

        /// <summary>
        /// Prints the scene's first frame and the screen it settles on, then reads commands until
        /// quit or the end of the input, printing the screen after each.
        /// </summary>
        public static void Run(string sceneName, TextReader input, TextWriter output)
        {
            LoadScene(sceneName);
            Frame();
            output.WriteLine(Screen());
            output.WriteLine(Settle());
            string line;
            while (!hasQuit && (line = input.ReadLine()) != null)
                output.WriteLine(Execute(line));
        }

        /// <summary>
        /// tap X, type X TEXT, back, wait SECONDS, look or quit; returns the screen after it.
        /// </summary>
        public static string Execute(string command)
        {
            string[] words = command.Trim().Split(' ', 2);
            string argument = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "tap":
                    Button button = FindActive<Button>(argument);
                    if (button == null)
                        return "Nothing to tap named \"" + argument + "\".\n" + Screen();
                    Tap(button);
                    break;
                case "type":
                    string[] field = argument.Split(' ', 2);
                    InputField inputField = FindActive<InputField>(field[0]);
                    if (inputField == null)
                        return "No input field named \"" + field[0] + "\".\n" + Screen();
                    inputField.text = field.Length > 1 ? field[1] : "";
                    break;
                case "back":
                    backKeyDown = true;
                    Frame();
                    backKeyDown = false;
                    break;
                case "wait":
                    float until = gameTime + float.Parse(argument, CultureInfo.InvariantCulture);
                    while (!hasQuit && gameTime < until)
                        Frame();
                    break;
                case "quit":
                    hasQuit = true;
                    break;
                case "look":
                    break;
                default:
                    return "Commands: tap X, type X TEXT, back, wait SECONDS, look, quit.";
            }
            return Settle();
        }

        /// <summary>
        /// Every active object's texts, input fields, buttons and sprites, indented by depth.
        /// </summary>
        public static string Screen()
        {
            if (hasQuit)
                return "(the app has quit)";
            StringBuilder screen = new StringBuilder();
            foreach (GameObject root in roots.ToArray())
                Print(root, 0, screen);
            return screen.ToString();
        }

        private static void Print(GameObject gameObject, int depth, StringBuilder screen)
        {
            if (!gameObject.activeSelf)
                return;

            string indent = new string(' ', depth * 2);
            StringBuilder line = new StringBuilder();
            if (gameObject.GetComponent<Button>() != null)
                line.Append(" [button]");
            Text text = gameObject.GetComponent<Text>();
            if (text != null)
                line.Append(" \"" + text.text.Replace("\r\n", "\n").Replace("\n", "\n" + indent + "  ") + "\" " + text.color);
            InputField inputField = gameObject.GetComponent<InputField>();
            if (inputField != null)
                line.Append(" input: \"" + inputField.text + "\"");
            Image image = gameObject.GetComponent<Image>();
            if (image != null && image.sprite != null)
                line.Append(" sprite: " + image.sprite.name);
            if (line.Length > 0)
                screen.Append(indent + gameObject.name + line + "\n");

            for (int index = 0; index < gameObject.transform.childCount; ++index)
                Print(gameObject.transform.GetChild(index).gameObject, depth + 1, screen);
        }

        /// <summary>
        /// Unity's event system raycasts and passes each pointer event up the hierarchy to the
        /// nearest handler, and its Button fires onClick only while active and interactable. A tap
        /// here sends down and up only to the button's own object, then always calls onClick.
        /// </summary>
        private static void Tap(Button button)
        {
            PointerEventData eventData = new PointerEventData();
            foreach (IPointerDownHandler handler in button.gameObject.components.OfType<IPointerDownHandler>().ToArray())
                Guard(() => handler.OnPointerDown(eventData));
            foreach (IPointerUpHandler handler in button.gameObject.components.OfType<IPointerUpHandler>().ToArray())
                Guard(() => handler.OnPointerUp(eventData));
            Guard(button.onClick.Invoke);
        }

        // The last active match, the one drawn on top, by object name or shown text.
        private static T FindActive<T>(string name) where T : Component
        {
            T found = null;
            foreach (GameObject gameObject in AllObjects().Where(o => o.activeInHierarchy))
            {
                T component = gameObject.GetComponent<T>();
                if (component == null)
                    continue;
                Text[] texts = gameObject.transform.GetComponentsInChildren<Text>(false);
                if (gameObject.name == name || (texts.Length > 0 && texts[0].text == name))
                    found = component;
            }
            return found;
        }

        // Runs frames until no coroutine, scene load or first frame of a scene is pending, at most 10 s
        // of game time.
        private static string Settle()
        {
            float until = gameTime + MAX_SETTLE_SECONDS;
            do
            {
                Frame();
            } while (!hasQuit && (routines.Count > 0 || sceneToLoad != null || sceneLoaded) && gameTime < until);
            return Screen();
        }

        private static void Frame()
        {
            if (hasQuit)
                return;
            sceneLoaded = false;
            // In Unity, Time.deltaTime is the measured length of the last frame. Here each frame
            // lasts a fixed 1/targetFrameRate, or 1/30 when no rate is set, and game time grows by
            // exactly that. At 30 fps, wait 1.1 therefore runs about 33 frames however long they
            // take.
            float deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            Time.deltaTime = deltaTime;

            // The clock is waited on only while a web request is in flight.
            foreach (Routine routine in routines.ToArray())
            {
                WWW request = routine.waitFor as WWW;
                if (request != null && !request.isDone)
                    request.Wait(TimeSpan.FromSeconds(deltaTime));
            }

            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                if (!behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                if (behaviour.started && behaviour.gameObject.activeInHierarchy && !hasQuit)
                    Call(behaviour, "Update");
            }

            foreach (Routine routine in routines.ToArray())
            {
                if (routines.Contains(routine) && IsReady(routine))
                    Step(routine);
            }
            gameTime += deltaTime;

            if (sceneToLoad != null && !hasQuit)
            {
                string sceneName = sceneToLoad;
                LoadScene(sceneName);
            }
        }

        private static void LoadScene(string sceneName)
        {
            sceneToLoad = null;
            // Unity sends OnDestroy to the scripts of an unloaded scene; here they get only
            // OnDisable, through Deactivate, and are then just marked destroyed.
            foreach (GameObject root in roots.ToArray())
            {
                if (root.activeInHierarchy)
                    Deactivate(root);
            }
            foreach (GameObject gameObject in AllObjects())
            {
                gameObject.destroyed = true;
                foreach (Component component in gameObject.components)
                    component.destroyed = true;
            }
            roots.Clear();
            routines.Clear();

            loading++;
            scenes[sceneName]();
            loading--;
            // Every object active at the load is awoken, before any Start.
            Awaken(ActiveBehaviours(true));
            sceneLoaded = true;
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            Stack<GameObject> pending = new Stack<GameObject>(Enumerable.Reverse(roots.ToArray()));
            while (pending.Count > 0)
            {
                GameObject gameObject = pending.Pop();
                yield return gameObject;
                for (int index = gameObject.transform.childCount - 1; index >= 0; --index)
                    pending.Push(gameObject.transform.GetChild(index).gameObject);
            }
        }

        private static List<MonoBehaviour> ActiveBehaviours(bool includeUnawoken = false)
        {
            return AllObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>())
                .Where(b => includeUnawoken || b.enabledCalled).ToList();
        }

        private static List<MonoBehaviour> SubtreeBehaviours(GameObject gameObject)
        {
            return gameObject.transform.GetComponentsInChildren<MonoBehaviour>(true).ToList();
        }

        internal static void AddRoot(GameObject gameObject)
        {
            roots.Add(gameObject);
        }

        internal static void RemoveRoot(GameObject gameObject)
        {
            roots.Remove(gameObject);
        }

        internal static void OnActivityChanged(GameObject gameObject, bool wasActive)
        {
            if (!wasActive && gameObject.activeInHierarchy)
                OnActivated(gameObject);
            else if (wasActive && !gameObject.activeInHierarchy)
                Deactivate(gameObject);
        }

        internal static void OnActivated(GameObject gameObject)
        {
            if (loading > 0)
                return;
            Awaken(SubtreeBehaviours(gameObject).Where(b => b.gameObject.activeInHierarchy).ToList());
        }

        private static void Awaken(List<MonoBehaviour> behaviours)
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
                if (!behaviour.enabledCalled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.enabledCalled = true;
                    Call(behaviour, "OnEnable");
                }
            }
        }

        private static void Deactivate(GameObject gameObject)
        {
            if (loading > 0)
                return;
            foreach (MonoBehaviour behaviour in SubtreeBehaviours(gameObject))
            {
                if (behaviour.enabledCalled)
                {
                    behaviour.enabledCalled = false;
                    routines.RemoveAll(r => r.owner == behaviour);
                    Call(behaviour, "OnDisable");
                }
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator enumerator)
        {
            Routine routine = new Routine();
            routine.owner = owner;
            routine.stack.Push(enumerator);
            routines.Add(routine);
            // As in Unity, the coroutine runs at once up to its first yield.
            Step(routine);
        }

        private static bool IsReady(Routine routine)
        {
            if (routine.waitFor is WaitForSeconds)
                return gameTime >= routine.resumeAt;
            if (routine.waitFor is WWW)
                return ((WWW)routine.waitFor).isDone;
            return true;
        }

        private static void Step(Routine routine)
        {
            while (routine.stack.Count > 0)
            {
                IEnumerator top = routine.stack.Peek();
                bool moved = false, failed = true;
                Guard(() => { moved = top.MoveNext(); failed = false; });
                if (failed)
                    break;
                if (!moved)
                {
                    routine.stack.Pop();
                    continue;
                }

                routine.waitFor = top.Current;
                if (top.Current is IEnumerator)
                {
                    routine.stack.Push((IEnumerator)top.Current);
                    continue;
                }
                if (top.Current is WaitForSeconds)
                    routine.resumeAt = gameTime + ((WaitForSeconds)top.Current).seconds;
                return;
            }
            routines.Remove(routine);
        }

        // Lifecycle messages are found by name, private ones of base classes included.
        private static void Call(MonoBehaviour behaviour, string message)
        {
            string key = behaviour.GetType().FullName + "." + message;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            if (method != null)
                Guard(() => method.Invoke(behaviour, null));
        }

        // As in Unity, an exception in a script is logged and the player goes on.
        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Exception inner = exception is TargetInvocationException ? exception.InnerException : exception;
                Debug.LogError(inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
            }
        }
    }
}

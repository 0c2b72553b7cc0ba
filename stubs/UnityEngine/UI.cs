// Stand-in for Unity's UI (UnityEngine.UI) and its pointer events (UnityEngine.EventSystems):
// the widgets hold their state, and the player shows it as text and sends them taps.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = new Color(0.196f, 0.196f, 0.196f);
    }

    public class Image : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class InputField : Component
    {
        public string text = "";
    }

    public class ScrollRect : Component
    {
        public float verticalNormalizedPosition = 1f;
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action listener)
            {
                listeners.Add(listener);
            }

            public void Invoke()
            {
                foreach (Action listener in listeners.ToArray())
                    listener();
            }

            // A listener on a component of a cloned tree calls the clone's component.
            internal ButtonClickedEvent Clone(Dictionary<Object, Object> clones)
            {
                // Unity's Instantiate keeps only serialized listeners, not those added with
                // AddListener at run time; this clone keeps every listener.
                ButtonClickedEvent copy = new ButtonClickedEvent();
                foreach (Action listener in listeners)
                {
                    Object target = listener.Target as Object;
                    if (target != null && clones.ContainsKey(target))
                        copy.AddListener((Action)Delegate.CreateDelegate(typeof(Action), clones[target], listener.Method));
                    else
                        copy.AddListener(listener);
                }
                return copy;
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

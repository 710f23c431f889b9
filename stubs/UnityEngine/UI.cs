// Stand-ins for Unity's UI components (UnityEngine.UI), UnityEvent (UnityEngine.Events) and
// the EventSystems namespace.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        /// <summary>
        /// The text this graphic shows on the player's screen, if any.
        /// </summary>
        internal virtual string shownText => null;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public bool preserveAspect;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;

        internal override string shownText => text;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        internal override void Remap(Dictionary<Object, Object> copies)
        {
            base.Remap(copies);
            onClick = onClick.Copy(copies);
        }
    }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 spacing, cellSize;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }

        /// <summary>
        /// A listener whose target was cloned calls the same method on the clone.
        /// </summary>
        internal UnityEvent Copy(Dictionary<Object, Object> copies)
        {
            UnityEvent copy = new UnityEvent();
            foreach (UnityAction listener in listeners)
            {
                if (listener.Target is Object target && copies.TryGetValue(target, out Object clone))
                {
                    copy.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), clone, listener.Method));
                }
                else
                {
                    copy.AddListener(listener);
                }
            }
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}

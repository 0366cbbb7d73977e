// Stand-in for Unity's UI (UnityEngine.UI Graphic, Image, Text, Button), Sprite and UnityEvent:
// only the members that the game, host/ and tests/ use. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Art is a blank placeholder: a sprite is only its name.
    /// </summary>
    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    namespace Events
    {
        public delegate void UnityAction();

        /// <summary>
        /// Persistent calls (a target and a method name, as a scene stores them) are copied with
        /// their object; listeners added at run time are not.
        /// </summary>
        public class UnityEvent
        {
            private readonly List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();
            private readonly List<UnityAction> listeners = new List<UnityAction>();

            public void AddListener(UnityAction call) => listeners.Add(call);

            public void AddPersistentListener(Object target, string method, params object[] args) => persistent.Add((target, method, args));

            public void Invoke()
            {
                foreach (var (target, method, args) in persistent.ToArray())
                {
                    try
                    {
                        target.GetType().GetMethod(method).Invoke(target, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
                foreach (UnityAction call in listeners.ToArray())
                    call();
            }

            internal UnityEvent Copy(Func<Object, Object> remap)
            {
                var copy = (UnityEvent)Activator.CreateInstance(GetType());
                foreach (var (target, method, args) in persistent)
                    copy.persistent.Add((remap(target), method, args));
                return copy;
            }
        }
    }

    namespace UI
    {
        public class Graphic : Behaviour
        {
            public Color color = Color.white;

            public RectTransform rectTransform => (RectTransform)transform;
        }

        public class Image : Graphic
        {
            public Sprite sprite;
            [SerializeField] private float m_FillAmount = 1;

            /// <summary>
            /// Kept between 0 and 1.
            /// </summary>
            public float fillAmount
            {
                get => m_FillAmount;
                set => m_FillAmount = Mathf.Clamp01(value);
            }
        }

        public class Text : Graphic
        {
            public string text = string.Empty;
        }

        public class Button : Behaviour
        {
            public class ButtonClickedEvent : Events.UnityEvent
            {
            }

            public ButtonClickedEvent onClick = new ButtonClickedEvent();
        }
    }
}

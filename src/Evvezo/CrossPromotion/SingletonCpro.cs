/*
 * Gives one shared MonoBehaviour of type T. The first read of Instance or instance looks for an
 * existing T in loaded scenes and, if none is found, creates a new GameObject carrying a T. Both
 * properties fill one static field, which IsInstanceValid checks without creating anything.
 */
using UnityEngine;

namespace Evvezo.CrossPromotion
{
    public class SingletonCpro <T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T singleton;

        public static T Instance
        {
            get
            {
                if(singleton == null)
                {
                    singleton = (T)FindObjectOfType(typeof(T));
                    if (singleton == null)
                    {

                        GameObject go = new GameObject();
                        // A created object is named after the type, e.g. T = Foo gives "[@Foo]".
                        go.name = "[@" + typeof(T).Name + "]";
                        singleton = go.AddComponent<T>();
                    }
                }
                return singleton;
            }
        }

        public static T instance
        {
            get
            {
                if (singleton == null)
                {
                    singleton = (T)FindObjectOfType(typeof(T));
                    if (singleton == null)
                    {

                        GameObject go = new GameObject();
                        go.name = "[@" + typeof(T).Name + "]";
                        singleton = go.AddComponent<T>();
                    }
                }
                return singleton;
            }
        }

        public static bool IsInstanceValid()
        {
            return singleton != null;
        }

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset, renaming its
        /// object to the plain type name.
        /// </summary>
        void Reset()
        {
            gameObject.name = typeof(T).Name;
        }
    }
}

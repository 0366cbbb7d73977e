using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// The objects that a scene registers, found by their type.
    /// </summary>
    public static class InstanceBox
    {
        private static readonly List<object> instances = new List<object>();

        public static void Add(object obj)
        {
            instances.Add(obj);
        }

        /// <summary>
        /// The first added object that is a T; default when there is none.
        /// </summary>
        public static T Get<T>()
        {
            foreach (object obj in instances)
            {
                if (obj is T result)
                    return result;
            }
            return default;
        }

        public static void Clear()
        {
            instances.Clear();
        }
    }
}

/*
 * Lazily builds one shared T through its parameterless constructor on the first read of either
 * Instance or instance. Both properties read and fill the same static field, so they return one
 * object.
 */
namespace Evvezo.CrossPromotion
{
    public abstract class Singleton<T> where T : new()
    {
        private static T singleton;

        public static T Instance
        {
            get
            {
                if (singleton == null)
                {
                    singleton = new T();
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
                    singleton = new T();
                }
                return singleton;
            }
        }
    }
}

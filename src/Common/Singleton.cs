namespace Common
{
    /// <summary>
    /// One lazily created T, shared by the whole game.
    /// </summary>
    public abstract class Singleton<T> : Evvezo.CrossPromotion.Singleton<T> where T : new()
    {
    }

    /// <summary>
    /// The scene's T, or a new object holding one.
    /// </summary>
    public class MonoSingleton<T> : Evvezo.CrossPromotion.SingletonCpro<T> where T : UnityEngine.MonoBehaviour
    {
    }
}

// Stand-in for the Homebrew signals plug-in: ProcessingSignals.Default delivers each signal to
// every added receiver that implements IReceive of its type; receivers may be added or removed
// while a signal is delivered.
using System.Collections.Generic;
using UnityEngine;

namespace Homebrew
{
    public interface IReceive<T>
    {
        void HandleSignal(T arg);
    }

    public class ProcessingSignals
    {
        private readonly List<object> receivers = new List<object>();

        public static ProcessingSignals Default { get; } = new ProcessingSignals();

        public void Add(object receiver)
        {
            if (!receivers.Contains(receiver))
                receivers.Add(receiver);
        }

        public void Remove(object receiver) => receivers.Remove(receiver);

        public void Send<T>(T signal)
        {
            foreach (object receiver in receivers.ToArray())
                if (receiver is IReceive<T> r && receivers.Contains(receiver))
                    r.HandleSignal(signal);
        }

        public void Send<T>() where T : new() => Send(new T());
    }

    /// <summary>
    /// Added to ProcessingSignals.Default while enabled.
    /// </summary>
    public class ReceiverMonoBehavior : MonoBehaviour
    {
        private void OnEnable() => ProcessingSignals.Default.Add(this);

        private void OnDisable() => ProcessingSignals.Default.Remove(this);
    }
}

using Common;
using Homebrew;
using UnityEngine;

namespace TilesHop
{
    /// <summary>
    /// On the orb: the hero passing through it collects it.
    /// </summary>
    public class OrbPickup : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            if (!other.transform.root.CompareTag("Hero"))
                return;

            InstanceBox.Get<DataGameSession>().CollectedOrbsCount++;
            gameObject.SetActive(false);
            ProcessingSignals.Default.Send(new SignalCollectable());
        }
    }
}

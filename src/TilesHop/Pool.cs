using System.Collections.Generic;
using UnityEngine;

namespace TilesHop
{
    /// <summary>
    /// A immutable data class for defined performance settings for pools
    /// </summary>
    [System.Serializable]
	public class PoolItem
	{
		public GameObject Prefab;
		public int Count;
	}
	
    /// <summary>
    /// Basic pool for genarity optimize performance of GameObject spawners
    /// </summary>
	[CreateAssetMenu(fileName = "Pool", menuName = "Tools/Pool")]
	public class Pool : ScriptableObject
	{
		/// <summary>
		/// Idle instances keyed by the prefab's instance ID, so every prefab needs its own
		/// Instantiate call before use.
		/// </summary>
		private Dictionary<int, List<GameObject>> items = new Dictionary<int, List<GameObject>>();
		private Transform PoolParent;

		//create all prefab copies when game is starting for avoiding game lags at end of level
		//at end we have a lot of prefabs was created and we no have performance problems when game is playing
		public void Instantiate(GameObject prefab, int count)
		{
            List<GameObject> itemList = new List<GameObject>(count);
            // Replaces any list already stored for this prefab, so calling this twice drops track
            // of the earlier copies.
            items[prefab.GetInstanceID()] = itemList;

            if (PoolParent == null)
				PoolParent = GameObject.Find("POOL").transform;

			for (int i = 0; i < count; i++)
			{
				GameObject item = GameObject.Instantiate(prefab, PoolParent);
				item.SetActive(false);
                itemList.Add(item);
            }
		}

        /// <summary>
        /// Spawns or get from pool GameObject
        /// </summary>
		public T Create<T>(GameObject original)
		{
			// Throws KeyNotFoundException if Instantiate was never called for this prefab.
			List<GameObject> itemList = items[original.GetInstanceID()];

			// An empty pool does not fail: a new instance is made outside the pool parent and can
			// later be returned to the pool.
			if (itemList.Count == 0)
				return GameObject.Instantiate(original).GetComponent<T>();

			GameObject instance = itemList[0];
			itemList.RemoveAt(0);
			instance.SetActive(true);
			return instance.GetComponent<T>();
		}
        /// <summary>
        /// Spawns or get from pool GameObject
        /// </summary>
		public GameObject Create(GameObject original)
		{
			List<GameObject> itemList = items[original.GetInstanceID()];

			if (itemList.Count == 0)
				return GameObject.Instantiate(original);

			GameObject instance = itemList[0];
			itemList.RemoveAt(0);
			instance.SetActive(true);
			return instance;
		}
        /// <summary>
        /// Return to pool or deactivate GameObject
        /// </summary>
		public void Return(GameObject original, GameObject go)
		{
			// Pass the same prefab used to create the object so it goes back into the correct
			// list.
			go.SetActive(false);
            items[original.GetInstanceID()].Add(go);
            go.transform.parent = PoolParent;
		}

	}
}

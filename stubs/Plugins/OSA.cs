// Stand-in for the OSA list plug-in (Com.TheFallenGames.OSA, frame8): an adapter shows one views
// holder per item of its data helper, made from the item prefab under Content; every change of
// the data makes them again, each named Item<index>. No scrolling or recycling.
using System.Collections.Generic;
using UnityEngine;

namespace Com.TheFallenGames.OSA.Core
{
    public interface IOSA
    {
        void ShowItems(int count);
    }

    public abstract class OSA<TParams, TItemViewsHolder> : MonoBehaviour, IOSA
        where TParams : CustomParams.BaseParamsWithPrefab
        where TItemViewsHolder : BaseItemViewsHolder
    {
        public TParams _Params;

        private readonly List<TItemViewsHolder> holders = new List<TItemViewsHolder>();

        protected virtual void Start()
        {
        }

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);

        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        /// <summary>
        /// Every item gets a holder, destroyed and made again on each change, whereas OSA creates
        /// holders only for the visible items and recycles them as the list scrolls.
        /// </summary>
        void IOSA.ShowItems(int count)
        {
            foreach (TItemViewsHolder holder in holders)
                Destroy(holder.root.gameObject);
            holders.Clear();
            for (int i = 0; i < count; i++)
            {
                TItemViewsHolder holder = CreateViewsHolder(i);
                UpdateViewsHolder(holder);
                holders.Add(holder);
            }
        }
    }

    public abstract class BaseItemViewsHolder
    {
        public RectTransform root;
        public int ItemIndex;

        public void Init(RectTransform itemPrefab, RectTransform parent, int itemIndex)
        {
            root = (RectTransform)Object.Instantiate(itemPrefab, parent);
            root.gameObject.name = "Item" + itemIndex;
            root.gameObject.SetActive(true);
            ItemIndex = itemIndex;
            CollectViews();
        }

        public virtual void CollectViews()
        {
        }
    }
}

namespace Com.TheFallenGames.OSA.CustomParams
{
    [System.Serializable]
    public class BaseParamsWithPrefab
    {
        public RectTransform itemPrefab;
        public RectTransform Content;
    }
}

namespace Com.TheFallenGames.OSA.DataHelpers
{
    public class SimpleDataHelper<T>
    {
        private readonly List<T> items = new List<T>();
        private readonly Core.IOSA adapter;

        /// <summary>
        /// keepVelocityOnCountChange is ignored, as this stub does not scroll.
        /// </summary>
        public SimpleDataHelper(Core.IOSA adapter, bool keepVelocityOnCountChange)
        {
            this.adapter = adapter;
        }

        public int Count => items.Count;

        public T this[int index] => items[index];

        public void InsertItems(int index, IList<T> models)
        {
            items.InsertRange(index, models);
            adapter.ShowItems(items.Count);
        }

        public void InsertItemsAtEnd(IList<T> models) => InsertItems(items.Count, models);

        public void RemoveItems(int index, int count)
        {
            items.RemoveRange(index, count);
            adapter.ShowItems(items.Count);
        }

        public void ResetItems(IList<T> models)
        {
            items.Clear();
            InsertItems(0, models);
        }
    }
}

namespace frame8.Logic.Misc.Other.Extensions
{
    public static class TransformExtensions
    {
        public static T GetComponentAtPath<T>(this Transform transform, string path, out T component) where T : Component
        {
            component = transform.Find(path)?.GetComponent<T>();
            return component;
        }
    }
}

namespace frame8.Logic.Misc.Visual.UI.MonoBehaviours
{
    // The game's UI scripts import this namespace and use nothing in it.
    internal static class Namespace
    {
    }
}

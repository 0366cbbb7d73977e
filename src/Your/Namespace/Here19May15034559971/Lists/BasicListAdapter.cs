using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using Com.TheFallenGames.OSA.DataHelpers;
using frame8.Logic.Misc.Other.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.Utility;

namespace Your.Namespace.Here19May15034559971.Lists
{
	/// <summary>
	/// Controls a 1-item-prefab, 1-variable-height vertical list.
	/// Items are of type MyListItemModel; 
	/// </summary>
	public class BasicListAdapter : OSA<DirectoryParams, MyListItemViewsHolder>
	{
        bool log = true;

		public SimpleDataHelper<MyListItemModel> Data { get; private set; }

		/// <summary>
		/// <para>Override parameter-less version, not some parametrized version, because</para>
		/// <para>a) This is more flexible: the initialization of this MonoBehaviour (such as fetching data from server)</para>
		/// <para>    might not be synchronous</para>
		/// <para>b) This is not a MonoBehaviour that can be configured from the Editor only and you surely won't be calling</para>
		/// <para>    FindObjectOfType or FindObjectsOfType from another script to get a reference to it (although this would</para>
		/// <para>    still work even if the execution order of the Awake() and Start() methods was random).</para>
		/// </summary>
		protected override void Start()
		{
            if(log)
                Debug.Log("OSA Start");
            // Calling this initializes internal data and prepares the adapter to handle item count changes
            Data = new SimpleDataHelper<MyListItemModel>(this, true);
			
			// After that, it is safe to call the base method 
			base.Start();
			
			started = true;
		}

		bool started;
		string _currentPath;

		public string CurrentPath
		{
			set
            {
				CreateSection(value);
				_currentPath = value;
			}
		}

		private IEnumerator CreateSectionCoroutine(string path)
        {
			// The list is rebuilt only after Start has created Data, so a path set before Start is
			// not lost.
			yield return new WaitUntil(() => started);

			bool access = true;
			string[] folders = null;

			// A folder the app may not read ends the rebuild early, and the old list stays on
			// screen.
			try
			{
				folders = System.IO.Directory.GetDirectories(path);
			}
			catch (UnauthorizedAccessException)
			{
				access = false;			
			}

			if (!access)
			{
				if (log)
					Debug.Log("NO ACCESS");
				yield break;
			}

			if (log)
				Debug.Log("CreateSection: " + path);

			if (Data == null)
			{
                Data = new SimpleDataHelper<MyListItemModel>(this, true);
            }
			// The old entries are cleared before the new ones are built, so a rebuild never
			// appends to the previous folder.
			if (Data.Count > 0)
				Data.RemoveItems(0, Data.Count);

            if (log)
                Debug.Log("111");

            List<string> files = new List<string>();
            if (log)
                Debug.Log("222");
            files.AddRange(System.IO.Directory.GetFiles(path, "*.mp3"));
            files.AddRange(System.IO.Directory.GetFiles(path, "*.ogg"));

            if (log)
                Debug.Log("333");

            List<MyListItemModel> newItems = new List<MyListItemModel>();

			// A back entry is added everywhere except the top folder, and it always comes first in
			// the list.
			if (!path.Equals(Common.InstanceBox.Get<TilesHop.GameSettings>().FilebrowserTopDir))
				newItems.Add(new MyListItemModel {
					Title = string.Empty,
					Type = ItemType.BACK,
					Path = Directory.GetParent(path).ToString(),
				});

            if (log)
                Debug.Log("444");
            for (int i = 0; i < folders.Length; i++)
			{
				// Entries whose name starts with a dot are hidden. An empty file name would throw
				// here.
				if (Path.GetFileName(folders[i])[0] == '.')
					continue;

				// A folder named "self" is skipped.
				if (Path.GetFileName(folders[i]).Equals("self"))
					continue;

				newItems.Add(new MyListItemModel {
					Title = Path.GetFileName(folders[i]),
					Type = ItemType.DIR,
					Path = folders[i],
				});
			}

            if (log)
                Debug.Log("555");
            // Files come after all folders, first the MP3 ones and then the OGG ones, each group
            // in the order the system returns them.
            for (int i = 0; i < files.Count; i++)
			{
				if (Path.GetFileName(files[i])[0] == '.')
					continue;

				newItems.Add(new MyListItemModel {
					Title = Path.GetFileNameWithoutExtension(files[i]),
					Type = ItemType.FILE,
					Path = files[i],
				});
			}

			Data.InsertItemsAtEnd(newItems);

            yield return path;
        }

		/// <summary>
		/// Each call starts its own coroutine, and several calls in a row can overlap.
		/// </summary>
		public void CreateSection(string path)
        {
			StartCoroutine(CreateSectionCoroutine(path));			
		}

		protected override MyListItemViewsHolder CreateViewsHolder(int itemIndex)
        {
            var instance = new MyListItemViewsHolder();
            instance.Init(_Params.itemPrefab, _Params.Content, itemIndex);

			// The handler reads the holder's current ItemIndex when clicked, so it stays correct
			// after the holder is recycled.
			instance.Button.onClick.AddListener(() =>
			{
				OnItemClick(instance);
			});

			return instance;
		}

		/// <summary>
		/// This shows a denied message for two seconds, then puts the old title back. If the title
		/// already reads the message, it stays as is, so repeated taps do not save the message as
		/// the title.
		/// </summary>
		IEnumerator ShowAccessErrorMessage(Text text)
		{
			string str = text.text;
			text.text = "Access denied!";
			if (str.Equals(text.text))
				yield break;

			yield return new WaitForSeconds(2f);
			text.text = str;
		}

        private void OnItemClick(MyListItemViewsHolder vh)
        {
			MyListItemModel model = Data[vh.ItemIndex];

			if (log)
				Debug.Log("Click on " + model.Title);

			if (model.Type == ItemType.BACK)
            {
				if (log)
					Debug.Log("Going back " + model.Path);

				// Going back from "/storage/emulated" jumps to "/storage", skipping that level.
				if (model.Path.Equals("/storage/emulated"))
                {
					CurrentPath = "/storage";
				}
                else
                {
					CurrentPath = model.Path;
				}
			}
			else if (model.Type == ItemType.DIR)
			{
				if (log)
					Debug.Log("Going folder " + model.Path);
				try
				{
					// "/storage/emulated" is entered through its "/0" child. The listing only
					// probes access, so a denied folder throws before the path changes.
					if (model.Path.Equals("/storage/emulated"))
					{
						System.IO.Directory.GetDirectories(model.Path + "/0");
						CurrentPath = model.Path + "/0";						
					}
					else
					{
						System.IO.Directory.GetDirectories(model.Path);
						CurrentPath = model.Path;
					}
				}
				catch (UnauthorizedAccessException)
				{
					StartCoroutine(ShowAccessErrorMessage(vh.DirectoryTitle));
				}
			}
			else if (model.Type == ItemType.FILE)
			{
				Debug.Log("Going file " + model.Path);
				_currentPath = model.Path;

				SendResponseAndClose(model.Path);
			}
		}

		public void SendResponseAndClose(string path)
		{
			Homebrew.ProcessingSignals.Default.Send(new TilesHop.SignalUserTrackSelectResponse {
					filename = path


			});
		}

        protected override void UpdateViewsHolder(MyListItemViewsHolder newOrRecycled)
        {
            var model = Data[newOrRecycled.ItemIndex];
            newOrRecycled.DirectoryTitle.text = model.Title;
			// The icon is picked by item type, so PreviewIcons needs one sprite for each ItemType
			// value.
			newOrRecycled.TypeImage.sprite = _Params.PreviewIcons[model.Type.GetValue()];
        }

		public void AddItemsAt(int index, IList<MyListItemModel> items)
		{
			Data.InsertItems(index, items);
		}

		public void RemoveItemsFrom(int index, int count)
		{
			Data.RemoveItems(index, count);
		}

		public void SetItems(IList<MyListItemModel> items)
		{
			Data.ResetItems(items);
		}
	}

    /// <summary>
    /// Parameters of the list, including the prefab and the icons shown for each item type.
    /// </summary>
    [Serializable]
	public class DirectoryParams : BaseParamsWithPrefab
    {
		public Sprite[] PreviewIcons;
	}

	/// <summary>
	/// This is where you set the actual values that are to be read by the views.
	/// </summary>
	public class MyListItemModel
    {
		public ItemType Type;
		public string Path;
		public string Title;
    }

    /// <summary>
    /// Describes the views of an item and how they are collected from the prefab.
    /// </summary>
    public class MyListItemViewsHolder : BaseItemViewsHolder
	{
        public Text DirectoryTitle;
        public Image TypeImage;
        public Button Button;

		public override void CollectViews()
		{
			base.CollectViews();

			root.GetComponentAtPath("TitleText", out DirectoryTitle);
			root.GetComponentAtPath("BackgroundImage", out TypeImage);
			root.GetComponentAtPath("Button", out Button);
		}
	}
}

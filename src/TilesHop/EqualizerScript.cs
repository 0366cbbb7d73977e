/*
 * Shows the AudioSource spectrum as a row of columns that Awake spawns under ColumnParent, and
 * each frame Update eases every column's height toward its sample. The height cap, CurHeight,
 * climbs at HeightSpeed per second while IsPerfect is set and drops otherwise, kept between
 * MaxHeightMin and MaxHeightMax.
 */
using NaughtyAttributes;
using UnityEngine;

namespace TilesHop
{
	public class EqualizerScript : MonoBehaviour
	{
		public float MinHeight;
		
		[Space(15)]
		public int ColumnCount;
		public Transform ColumnParent;
		public Transform ColumnPrefab;

		[Space(15)]
		public AudioSource AudioSource;

		[BoxGroup("Perfect Settings")]
		public bool IsPerfect;
		
		public float CurHeight = 2f;
		public float UpdateSentivity = 10f;
		public float marginPercentage = 0.9f;
		public float BaseSize = 25f;
		
		[Space(15), Range(64, 8192)]
		public int VisualizerSimples = 64;

		private Transform[] visualizerObjects;

		public float HeightSpeed = 5;
		public float MaxHeightMin = 2;
		public float MaxHeightMax = 30;

		private float stepX;
		private float scaleX;
		private float[] samplesData;

		private void Awake()
		{
			// For example, BaseSize 25 and 64 columns give a step of about 0.39, and margin 0.9
			// gives a width of about 0.35, so neighbouring columns keep a gap.
			stepX = BaseSize / ColumnCount;
			scaleX = stepX * marginPercentage;
			visualizerObjects = new Transform[ColumnCount];

			for (int i = 0; i < ColumnCount; i++)
			{
				Transform t = Instantiate(ColumnPrefab, ColumnParent);
				visualizerObjects[i] = t;
				t.localPosition = new Vector3(i * stepX - BaseSize / 2f, 0, 0);
				t.localScale = new Vector3(scaleX, MinHeight, scaleX);
			}
			// Update reads samplesData by column index, so ColumnCount must not exceed this
			// length.
			samplesData = new float[VisualizerSimples];
		}


		private void Update()
		{
			if (AudioSource == null) return;

			CurHeight += (IsPerfect ? 1 : -1) * HeightSpeed * Time.deltaTime;

			if (CurHeight < MaxHeightMin)
				CurHeight = MaxHeightMin;

			if (CurHeight > MaxHeightMax)
				CurHeight = MaxHeightMax;

			AudioSource.GetSpectrumData(samplesData, 0, FFTWindow.Rectangular);

			//Take lowest
			float lowest = float.MaxValue;
			for (int i = 0; i < ColumnCount; i++)
			{
				if (samplesData[i] < lowest)
					lowest = samplesData[i];
			}

			for (int i = 0; i < ColumnCount; i++)
			{
				// Heights are measured from the quietest column, so that column stays at
				// MinHeight. For example, MinHeight 0.1, CurHeight 10 and a sample gap of 0.02
				// give 0.1 + 0.02 * 9.9 * 5 = 1.09.
				float targetHeight = MinHeight + (samplesData[i] - lowest) * (CurHeight - MinHeight) * 5;
				Vector3 localScale = visualizerObjects[i].localScale;
				// Moves a frame-time share of the way, e.g. a sixth at sensitivity 10 and 60 frames
				// a second.
				float y = Mathf.Lerp(localScale.y, targetHeight, UpdateSentivity * Time.deltaTime);
				localScale.y = Mathf.Clamp(y, MinHeight, CurHeight);
				visualizerObjects[i].localScale = localScale;
			}
		}
	}
}

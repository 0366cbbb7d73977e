/*
 * One purchasable skin, with its display name, price, icon and prefab.
 */
using System;
using UnityEngine;

namespace TilesHop
{
	[Serializable]
	public class Skin
	{
		public string Name;
		public Price Price;
		public Sprite Icon;
		public GameObject Prefab;
	}
}

/*
 * Singleton that maps level names to a sorting layer and to named sorting-order values, built from
 * serialized groups. It rebuilds its lookups on every enable, in edit mode too because of
 * ExecuteAlways, and logs errors for unknown names.
 */
using System.Linq;
using MimeDex.Extensions;
using System.Collections.Generic;
using System;
using UnityEngine;
using Unity.CustomSerialization;

namespace Game.Gameplay
{
	[ExecuteAlways]
	public class MultilevelSortingOrder : Singleton<MultilevelSortingOrder>
	{
		[Serializable] public class SortingOrderDictionary : SerializableDictionary<string, int> { }

		[Serializable]
		public class SortingOrderGroup
		{
			public string Name;
			[SortingLayerName] public string LayerName;
			public SortingOrderDictionary SortingSets;
		}

		[SerializeField] protected SortingOrderGroup[] SortingOrderGroups;

		public string[] LevelNames { get; private set; }
		public string[] LayerNames { get; private set; }
		public Dictionary<string, SortingOrderGroup> SortingOrderGroupsDictionary { get; private set; }

		protected void OnEnable()
		{
			LevelNames = SortingOrderGroups.Select(e => e.Name).ToArray();
			// Holds the distinct union of all sorting-set keys across groups, not the groups'
			// LayerName values.
			LayerNames = SortingOrderGroups.SelectMany(e => e.SortingSets.Keys).Distinct().ToArray();
			// ToDictionary throws on a duplicate group Name, so names must be unique.
			SortingOrderGroupsDictionary = SortingOrderGroups.ToDictionary(e => e.Name, e => e);
		}

		public string GetLayerName(string levelName)
		{
			if(!SortingOrderGroupsDictionary.ContainsKey(levelName))
			{
				// Falls back to the first collected sorting-set key; if no group has any keys, the
				// index throws.
				Debug.LogErrorFormat(this, "No such sorting group {0}.{1}", levelName, LayerNames[0]);
				return LayerNames[0];
			}
			return SortingOrderGroupsDictionary[levelName].LayerName;
		}

		public int GetSortingOrderValue(string levelName, string layerName)
		{
			// The out parameter is always overwritten, so -9999 survives only when the level
			// itself is unknown; an unknown key in a known level returns whatever TryGetValue
			// assigned.
			int value = -9999;
			if(!SortingOrderGroupsDictionary.TryGetValue(levelName, out var dic) || !dic.SortingSets.TryGetValue(layerName, out value))
			{
				Debug.LogErrorFormat(this, "No such sorting group {0}.{1}", levelName, layerName);
			}
			return value;
		}
	}
}

/*
 * Wraps an inventory database entry with its UI object and reads its live count from player state.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using System;
using UnityEngine;

namespace Game.UI.MapMenu
{
	public class Item
	{
		public InventoryDatabase.Item Reference;
		public RectTransform Object;
		
		public bool Available => (Amount > 0);
		public int Amount => Global<PlayerState>.Instance.GetItem(Reference.ID);
	}
}

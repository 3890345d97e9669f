/*
 * Grants an ability only when both adapters in the fixed list, base and joypad, allow it.
 */
using System.Linq;

using InControl;

using UnityEngine;

namespace Game.Abilities
{
	public static class Guard
	{
		private static IPermissionAdapter[] abilities = new IPermissionAdapter[] { new BasePermissionAdapter(), new JoypadPermissionAdapter() };

		public static bool Can(GameAbilities ability)
		{
			return abilities.All(_ => _.Can(ability));
		}
	}
}

/*
 * Exposes an animation name chosen in the inspector for the player's singing.
 */
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Player
{
	public class PlayerSongHandler : MonoBehaviour
	{
		[AnimationList]
		public string SingAnimation = "Lucy_SW_Sing";

		public void OnSongUsed()
		{ }
	}
}

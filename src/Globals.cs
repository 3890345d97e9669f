using UnityEngine;

/// <summary>The player's objects in the loaded scene: the one tagged "Player", and the object under it that holds its animator.</summary>
public static class Globals
{
    public static GameObject Player => GameObject.FindWithTag("Player");

    /// <summary>The player's drawn body (the player itself when no child holds an animator); null without a player.</summary>
    public static GameObject PlayerSprite
    {
        get
        {
            var player = Player;
            if (!player)
            {
                return null;
            }
            var animator = player.GetComponentInChildren<Animator>();
            return animator ? animator.gameObject : player;
        }
    }
}

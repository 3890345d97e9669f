/*
 * Sends OnSwitchSprite with its StateName to any collider entering this trigger; receivers without
 * that method are ignored.
 */
using UnityEngine;

namespace Game.Utilities
{
    public class MapSpriteSwitcher : MonoBehaviour
    {
        [SerializeField] protected string StateName = "Default";

        void OnTriggerEnter2D(Collider2D collision)
        {
            collision.SendMessage("OnSwitchSprite", StateName, SendMessageOptions.DontRequireReceiver);
        }
    }
}

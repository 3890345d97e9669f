/*
 * Wraps Application.OpenURL as an instance method, so that inspector-wired events can call it.
 */
using UnityEngine;

namespace Game.Utilities
{
    public class URLOpener : MonoBehaviour
    {
        public void OpenURL(string url)
        {
            Application.OpenURL(url);
        }
    }
}

/*
 * Returns to the title screen: audio is killed through AudioManager, loaded UI is destroyed
 * through UILoader, then TitleScreen loads; GoToTitleScreen does this one frame later for event
 * callers.
 */
using Game.Audio;
using MimeDex.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Game;
using Game.UI;

public class ToTitlesCallable : MonoBehaviour, IEventCallable
{
    [EventCallable]
    IEnumerator GoToTitleScreen()
    {
        yield return null;
        ToTitles();
    }

    public void ToTitles() {
        GlobalBehaviour<AudioManager>.Instance.Kill(true);
        UILoader.DestroyAllImmediate();

        SceneManager.LoadScene("TitleScreen");
    }
}

/*
 * Marked obsolete. Asks a translated yes/no tutorial question through MessageFacade. On yes, it
 * steps through Texts, announcing each key via OnTutorialChange and showing its platform-specific
 * translation.
 */
using System.Collections;
using System.Collections.Generic;
using Game.UI;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using System;
using UnityEngine;

[Obsolete]
[RequireComponent(typeof(TranslationManager))]
public class TutorialController : Singleton<TutorialController>, ITranslatable
{
	public string[] Texts;
	/// <summary>
	/// Defaults to an empty lambda, so it can be invoked without a null check.
	/// </summary>
	public System.Action<string> OnTutorialChange = (s) => {};

    [Obsolete]
	public IEnumerator StartTutorial() {
		yield return new WaitForSeconds(1.0f);

        yield return Box("TutorialQuestion", true);
        string positive = this.Translation("yes");
        // The translated yes text doubles as the key that is read after SetChoice returns.
        var result = new Dictionary<string, bool>{ {positive, false}, {this.Translation("no"), false}};
        yield return StartCoroutine(Singleton<MessageFacade>.Instance.SetChoice(result));

		if (result[positive]) {
            yield return StartCoroutine(StartExplaination());
		}
	}

	public IEnumerator StartExplaination()
	{
		foreach (var key in Texts) {
            var word = TranslationManager.TranslationByPlatform(this.Translation(), key);
            OnTutorialChange(key);
            yield return Box(word);
		}
	}

	Coroutine Box(string key, bool keep = false)
	{
        throw new Exception();
	}
}

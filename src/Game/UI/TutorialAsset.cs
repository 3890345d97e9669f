/*
 * Holds a tutorial's ordered steps as an editable asset. It also reports each step's translation
 * term so the terms can be gathered as localization keys.
 */
using MimeDex.EventSystem;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.UI {
	/// <summary>
	/// Asset that holds tutorial steps
	/// </summary>
	[CreateAssetMenu(fileName = "TutorialAsset", menuName = "CoS/Tutorials")]
	public class TutorialAsset : ScriptableObject, IUsingTranslations {

		[SerializeField]
		protected TutorialStep[] steps;

		public TutorialStep[] Steps => steps;

		public IEnumerable<string> GetLocalizedKeys() {
			return steps.Select((e) => e.Translation.mTerm);
		}
	}
}

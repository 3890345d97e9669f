/*
 * Fills a dropdown with the screen resolutions, each width and height listed once with the largest
 * first, and preselects the current screen size. Picking an entry applies that size and keeps the
 * current fullscreen mode. OnValueChanged ignores calls until Start has waited two frames after
 * setting the initial value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.UI.Options
{
	[RequireComponent(typeof(DropdownWrapper))]
	public class ResolutionSwitcher : MonoBehaviour
	{
		private DropdownWrapper dropdown;

		private Resolution[] resolutions;

		private bool isInitializing = true;

		IEnumerator Start()
		{
			// The comparer ignores everything but width and height, so entries differing only in
			// refresh rate collapse. Sorting by width plus height puts 1920x1080 (3000) before
			// 1600x900 (2500).
			resolutions =  Screen.resolutions.Distinct(new ResolutionComparer())
				.OrderByDescending(r => r.width + r.height).ToArray();

			dropdown = GetComponent<DropdownWrapper>();

			// If the screen size matches no entry, the first (largest) stays selected.
			int optionIndex = 0;

			for (int i = 0; i < resolutions.Length; i++)
			{
				var resolution = resolutions[i];
				if (Screen.width == resolution.width && Screen.height == resolution.height)
				{
					optionIndex = i;
				}
				dropdown.AddOption($"{resolution.width}x{resolution.height}");
			}

			// Assigning -1 first (never a held value) refreshes the label even when the dropdown
			// already holds optionIndex.
			dropdown.value = -1;
			dropdown.value = optionIndex;

			Debug.Log(
			  $"Current resolution is {optionIndex} {Screen.width} {Screen.height} | {resolutions[optionIndex].width} {resolutions[optionIndex].height}");

			//ugly try fix
			yield return 0;
			// The two frames pass before isInitializing clears, so value changes raised by the
			// assignments above don't call SetResolution.
			yield return 0;
			isInitializing = false;
		}

		public void OnValueChanged(int newValue)
		{
			if (isInitializing)
				return;
			
			var resolution = resolutions[newValue];
			Debug.Log($"Switched resolution to {newValue} {resolution.width} {resolution.height} {Screen.fullScreenMode}");
			Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreenMode);
		}

		public class ResolutionComparer : IEqualityComparer<Resolution>
		{
			public bool Equals(Resolution x, Resolution y)
			{
				return x.width == y.width && x.height == y.height;
			}

			public int GetHashCode(Resolution resolution)
			{
				// For example, 1920x1080 hashes to 1920 + 108,000,000 = 108,001,920.
				return resolution.width + resolution.height * 100_000;
			}
		}
	}
}

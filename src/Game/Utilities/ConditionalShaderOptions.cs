/*
 * Applies each shader option whose event condition currently holds to the ShaderOptionsHelper on
 * this object. It checks in Awake, after every game state change while enabled, and every frame
 * when updateEveryFrame is set.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using System;
using UnityEngine;

namespace Game.Utilities
{
    [Serializable]
    public class ConditionalShaderOption
    {
        [EventCondition]
        [SerializeField] protected string condition;
        [SerializeField] protected ShaderOption option;
        public string Condition => condition;
        public ShaderOption Option => option;
        /// <summary>
        /// The condition is parsed and evaluated anew on every read.
        /// </summary>
        public bool IsActive => ConditionParser.ParseExpression(condition, true);
    }

    [RequireComponent(typeof(ShaderOptionsHelper))]
    public class ConditionalShaderOptions : MonoBehaviour
	{
		[SerializeField] protected bool updateEveryFrame;
		[SerializeField] protected ConditionalShaderOption[] options;

		private ShaderOptionsHelper shaderOptionsHelper;

		private void Awake()
		{
			shaderOptionsHelper = GetComponent<ShaderOptionsHelper>();
			UpdateOptions();
		}
		private void OnEnable()
		{
			GameStateHandler.StateChanged += OnStateChanged;
		}
		private void OnDisable()
		{
			GameStateHandler.StateChanged -= OnStateChanged;
		}
		private void OnStateChanged(GAMESTATES value, GAMESTATES oldValue)
		{
			UpdateOptions();
		}
		private void Update()
		{
			if (!updateEveryFrame)
				return;

			UpdateOptions();
		}
		private void UpdateOptions()
		{
			// Options are applied in array order, so when several hold, the last one's SetOption
			// call runs last; options whose condition fails are skipped, not undone.
			foreach (ConditionalShaderOption option in options)
			{
				if (!option.IsActive)
					continue;

				shaderOptionsHelper.SetOption(option.Option);
			}
		}
	}
}

/*
 * Subscribes to interpreter event messages on the game event bus when constructed and unsubscribes
 * in its finalizer. Before an event runs, it can prevent the event when the character leaves a
 * held item or song unhandled. It also triggers composer evaluation or clears the song and cursor,
 * resets item and song at the end when that option is on, and afterwards saves unless the event is
 * parallel or autosave is off.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.UI;
using Game;
using System;
using UnityEngine;

public class XmlInterpreterEvents : IStartupEvent
{
	private GameEventBus.Subscription eventPrepareSubscription;
	private GameEventBus.Subscription eventAdjustOrientationSubscription;
	private GameEventBus.Subscription eventStartSubscription;
	private GameEventBus.Subscription eventEndSubscription;
	private GameEventBus.Subscription eventAfterEndSubscription;

	public int Priority => 0;

	~XmlInterpreterEvents()
	{
		eventPrepareSubscription.Off();
		eventStartSubscription.Off();
		eventAdjustOrientationSubscription.Off();
		eventEndSubscription.Off();
		eventAfterEndSubscription.Off();
	}

	public XmlInterpreterEvents()
	{
		eventPrepareSubscription = GameEventBus.Subscribe(GameEventBus.EventNames.PrepareInterpreterEvent);
		eventPrepareSubscription.On(OnEventPrepare);

		// This handler and the prepare handler both subscribe to PrepareInterpreterEvent, so
		// OnEventStart also runs on that message.
		eventStartSubscription = GameEventBus.Subscribe(GameEventBus.EventNames.PrepareInterpreterEvent);
		eventStartSubscription.On(OnEventStart);

		eventAdjustOrientationSubscription = GameEventBus.Subscribe(GameEventBus.EventNames.AdjustInterpreterEventOrientation);
		eventAdjustOrientationSubscription.On(OnEventAdjustOrientation);

		eventEndSubscription = GameEventBus.Subscribe(GameEventBus.EventNames.EndInterpreterEvent);
		eventEndSubscription.On(OnEventEnd);

		eventAfterEndSubscription = GameEventBus.Subscribe(GameEventBus.EventNames.AfterEndInterpreterEvent);
		eventAfterEndSubscription.On(OnEventAfterEnd);
	}

	void OnEventPrepare(Params data)
	{
		var interpreterEvent = data.Get<InterpreterEvent>("event");
		// Characters flagged contact skip both checks below.
		if (interpreterEvent.Interpreter.HasFlag("contact"))
			return;

		if(interpreterEvent.Interpreter.HasSongNotHandled())
		{
			interpreterEvent.Prevent();
		}
		// Both checks run, so when song and item are both unhandled, Prevent is called twice and
		// only the item case dispatches ItemNotHandled.
		if (interpreterEvent.Interpreter.HasItemNotHandled())
		{
			interpreterEvent.Prevent();
			GameEventBus.DispatchEvent(GameEventBus.EventNames.ItemNotHandled, null);
		}
	}

	void OnEventStart(Params data)
	{
		var character = data.Get<InterpreterEvent>("event").Interpreter;
		// An accepted held item, including item 0, triggers composer evaluation. Otherwise a
		// contact character that isn't parallel gets the current song zeroed and the cursor
		// unlocked and reset.
		if (character.IsCurrentPageWithItem())
		{
			GameEventBus.DispatchEvent(GameEventBus.EventNames.TriggerComposerEvaluation, null);
		}
		else if (character.HasFlag("contact") && !character.HasFlag("parallel"))
		{
			ConditionParser.Parse("CurrentSong=0", false).Evaluate();
			GlobalBehaviour<CursorHelper>.Instance.UnlockCursor();
			GlobalBehaviour<CursorHelper>.Instance.Reset();
		}
	}
	void OnEventAdjustOrientation(Params data)
	{
		var interpreterEvent = data.Get<InterpreterEvent>("event");
		if (interpreterEvent.Interpreter.HasItemNotHandled() || interpreterEvent.Interpreter.HasSongNotHandled())
		{
			interpreterEvent.Prevent();
		}

		// Non-parallel characters have the cursor reset and hidden whether or not the event was
		// prevented.
		if (!interpreterEvent.Interpreter.HasFlag("parallel"))
		{
			GlobalBehaviour<CursorHelper>.Instance.Reset();
			GlobalBehaviour<CursorHelper>.Instance.Hide();
		}
	}
	void OnEventEnd(Params data)
	{
		if (GameOptions.ResetItemsOnEventEnd)
		{
			MimeDex.EventSystem.ConditionParser.Parse("CurrentItem=0", false).Evaluate();
			MimeDex.EventSystem.ConditionParser.Parse("CurrentSong=0", false).Evaluate();
			Global<GameStateHandler>.Instance.UnsetItem();
		}
	}
	void OnEventAfterEnd(Params data)
	{
		var interpreter = data.Get<InterpreterEvent>("event").Interpreter;
		// Parallel events never save; the save coroutine runs on the interpreter object.
		if (interpreter.HasFlag("parallel"))
			return;

		if (GameOptions.AutoSave)
		{
			interpreter.StartCoroutine(SaveSyncManager.SaveRoutine());
		}
		else
		{
			Debug.LogWarning("Skipped save because it's disabled");
		}
	}
}

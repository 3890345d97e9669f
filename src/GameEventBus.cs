using System;

/// <summary>The game-wide event hub: senders dispatch a named event with a bag of values, listeners receive every event.</summary>
public static class GameEventBus
{
    /// <summary>
    /// The events. One member per meaning; other spellings that senders and listeners use for the same event are aliases.
    /// </summary>
    public enum EventNames
    {
        Invalid = 0,

        OPEN_MISSIONS = 202,
        FF_SONG,
        SongSelected,
        SONG_CURSOR_SHOW = SongSelected,
        SongTransformed,
        ResultsView,
        ResetSongPlayer,
        SONG_CURSOR_HIDE = ResetSongPlayer,
        UNLOCK_NOTE,
        NOTE_UNLOCKED_FLIP,

        OpenMenu = 300,
        CloseMenu,
        ToggleItemsMenu,
        SelectItem,
        UnselectItem,
        UseItemSelected,
        SELECTED_OBJECT = UseItemSelected,
        COMBINE_SUCCEED,
        ItemCombined = COMBINE_SUCCEED,
        INVENTORY_COMBINATION = COMBINE_SUCCEED,
        COMBINE_FAIL,
        ItemCombinationFailed = COMBINE_FAIL,
        INVENTORY_COMBINATION_FAILURE = COMBINE_FAIL,
        INVENTORY_COMBINATION_ANIMATION_START,
        ItemUsed,
        ItemNotHandled,
        ItemCompleted,
        TAKE_ITEM,
        SEE_PLAYER_ITEM,
        HIDE_PLAYER_ITEM,
        ProcessItemPreview,

        PrepareInterpreterEvent = 400,
        EventNameStart,
        AdjustInterpreterEventOrientation,
        EndInterpreterEvent,
        AfterEndInterpreterEvent,
        TriggerComposerEvaluation,

        GameStates = 500,
        GAME_MENU_ACTIVATE,
        GAME_MENU_SHOW,
        GAME_MENU_UNSHOW,
        GAME_MENU_DEACTIVATE,
        GameMenuSetVisibility,
        GameMenuSetVisibilityForce,
        UI_GAMBIARRA_SHOW,
        UI_GAMBIARRA_HIDE,
        UI_LIST_REGISTER,
        CAMERA_NO_DIGETIC,
        ShowCutsceneImage,
        TutorialClosed,

        MouseDown = 600,
        KeyboardPressed,
        TapAnswered,
        InteractionBegin,
        MicrogameStart,
        MinigameEnded,
        Race,

        Achievement = 700,
        Collectible,
        ResetAchievements
    }

    /// <summary>Raised for every dispatched event.</summary>
    public static event Action<EventNames, Params> OnEvent;

    /// <summary>Sends an event to every listener; without values the listeners get an empty bag.</summary>
    public static void DispatchEvent(EventNames name, Params parameters = null)
    {
        OnEvent?.Invoke(name, parameters ?? new Params());
    }

    /// <summary>A listener for one event name, whose handlers are added with On and all removed with Off.</summary>
    public static Subscription Subscribe(EventNames name) => new Subscription(name);

    /// <summary>Handlers of one event name.</summary>
    public class Subscription
    {
        readonly EventNames name;
        Action<Params> handlers;

        internal Subscription(EventNames name)
        {
            this.name = name;
        }

        public void On(Action<Params> handler)
        {
            if (handlers == null)
            {
                OnEvent += Receive;
            }
            handlers += handler;
        }

        public void On<T>(Action<T> handler) where T : Params => On(p => handler((T)p));

        public void Off()
        {
            OnEvent -= Receive;
            handlers = null;
        }

        void Receive(EventNames eventName, Params parameters)
        {
            if (eventName == name)
            {
                handlers?.Invoke(parameters);
            }
        }
    }
}

/*
 * Runs the game from a script of XML steps loaded from the "steps" resource, acting as a scripted
 * player. While a run is active it installs a BDDPlayer input handler and keeps simulated button,
 * mouse and key state that other code can query through its public members. Run, RunSnapshot and
 * RunFromSaveState each start RunBDD at an offset. RunBDD walks the script's sibling nodes, waits
 * out idle states around each one, and hands each element to Evaluate, which dispatches on the
 * element name. currentCommandNumber tracks the position so that snapshots and checkpoints can
 * record where to resume. Running allows one run at a time.
 */
using DG.Tweening;
using Game;
using Game.Actors;
using Game.Audio;
using Game.Interaction;
using Game.Player;
using Game.UI;
using Game.Utilities;
using I2.Loc;
using ICSharpCode.WpfDesign.XamlDom;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Send = UnityEngine.SendMessageOptions;
using Debug = UnityEngine.Debug;

/// <summary>
/// Scripted test driver; most steps are coroutines on this component, so Stop ends every nested
/// step at once.
/// </summary>
public class BDDRunner : Global<BDDRunner>
{
    /// <summary>
    /// Starts at a point far outside any screen area.
    /// </summary>
    public Vector2 MousePosition { get; private set; } = new Vector2(-99999, -99999);

    /// <summary>
    /// Parsed in Awake; the steps are the children of the first child of this document's last node,
    /// as SelectStartingElement reads them.
    /// </summary>
    private PositionXmlDocument document;

    /// <summary>
    /// Mouse value from the previous LateUpdate, used to turn toggles of Mouse into one-frame
    /// MouseDown and MouseUp edges.
    /// </summary>
    private bool wasMouse;

    /// <summary>
    /// Simulated button state keyed by button name and written only by Press; a name never pressed
    /// reads as false in the getters.
    /// </summary>
    private Dictionary<string, bool> _button;
    private Dictionary<string, bool> _buttonDown;
    private Dictionary<string, bool> _buttonUp;

    private static CursorHelper _cursor;
    /// <summary>
    /// Absolute index of the script node being processed, counting every sibling node from the
    /// first, including ones that are not elements.
    /// </summary>
    private int currentCommandNumber = 0;
    /// <summary>
    /// Expression naming the game variable in which a "checkpoint" step stores currentCommandNumber
    /// before saving.
    /// </summary>
    public String CurrentLineVariable = "V[96]";




    /// <summary>
    /// Folder for checkpoint saves, created on demand by the "checkpoint" step.
    /// </summary>
    public string SnapshotFilesPath => Path.Combine(Application.dataPath, "DebugSaves");

    public int CurrentSavedLine
    {
        // After a checkpoint save is loaded, this gives back the command number that the
        // checkpoint wrote.
        get => ConditionParser.Parse(CurrentLineVariable).Evaluate();
    }

    public bool Running { get; private set; }
    public bool Mouse { get; private set; }
    public bool MouseUp { get; private set; }
    public bool MouseDown { get; private set; }
    public string KeyPressed { get; private set; }
    /// <summary>
    /// When set, HandleIdle stops pressing the main button and returns at once.
    /// </summary>
    public bool IsInteractible { get; set; }

    public bool GetButtonDown(string button)
        => _buttonDown.ContainsKey(button) && _buttonDown[button];

    public bool GetButtonUp(string button)
        => _buttonUp.ContainsKey(button) && _buttonUp[button];

    public bool GetButton(string button)
        => _button.ContainsKey(button) && _button[button];

    #region COMMANDS

    // in stick mode it presses submit
    // otherwise it toggles the mouse button
    public IEnumerator MainButton(float time = 0.5f, float waitTime = 0.2f)
    {
        // Because mouse mode only toggles, two calls make one full click; the "press" step with
        // blank text relies on that.
        if (IControl.Mode == IControl.Modes.Stick)
        {
            yield return StartCoroutine(
                Press("Submit", time)
            );

            yield return new WaitForSeconds(waitTime);
        }
        else
        {
            Mouse = !Mouse;

            yield return new WaitForSeconds(waitTime);
        }
    }

    // holds a button for the given time
    public IEnumerator Press(string button, float time = 0.5f)
    {
        // The button is down for one frame, held for time seconds of scaled time, then up for one
        // frame. At the run's timeScale of 3, the default 0.5 s hold lasts about 0.17 s of real
        // time.
        _buttonDown[button] = true;
        yield return null;

        _button[button] = true;
        _buttonDown[button] = false;
        yield return new WaitForSeconds(time);

        _button[button] = false;
        _buttonUp[button] = true;
        yield return null;

        _buttonUp[button] = false;
    }

    #endregion

    #region MONO

    public override void Awake()
    {
        base.Awake();

        // The script comes from a Resources text asset, so editing it needs no file access at
        // runtime.
        var asset = Resources.Load<TextAsset>("steps");

        document = XMLManager.ReadXML<PositionXmlDocument>(asset);

        // The dictionaries are created here, so Press and the Get methods need Awake to have run
        // first.
        _button = new Dictionary<string, bool>();
        _buttonDown = new Dictionary<string, bool>();
        _buttonUp = new Dictionary<string, bool>();
    }

    #endregion

    #region PUBLIC METHODS

    /// Executa a coroutine RunBDD que percorre o XML, lendo cada um dos nodos
    /// @param int Usado para definir de qual nodo do XML vai começar a leitura
    public void Run(int offset = 0)
    {
        // The same guard as RunSnapshot and RunFromSaveState: a second start is logged and
        // ignored.
        if (Running)
        {
            Debug.LogError("TRYING TO RUN BDD MULTIPLE TIMES!");
            return;
        }

        // Set before the coroutine starts, so a second call in the same frame is already rejected.
        Running = true;

        StartCoroutine(RunBDD(offset));
    }

    public void Stop()
    {
        // StopAllCoroutines also ends nested steps such as Press, so a held button can be left
        // true in the dictionaries.
        Running = false;
        StopAllCoroutines();

        // Gives input back to the default adapter, which a finished RunBDD also does.
        IControl.SetInputHandler(new BaseIControlAdapter());
    }

    public void TakeSnapshot()
    {
        // This does not check Running; it waits in RunSnapshotAndStop until saving is allowed and
        // then ends the run.
        StartCoroutine(RunSnapshotAndStop());
    }

    public void RunSnapshot()
    {
        if (Running)
        {
            Debug.LogError("TRYING TO RUN BDD MULTIPLE TIMES!");
            return;
        }

        Running = true;
        StartCoroutine(RunBDDFromSnapshot());
    }

    public void RunFromSaveState(string name)
    {
        if (Running)
        {
            Debug.LogError("TRYING TO RUN BDD MULTIPLE TIMES!");
            return;
        }

        Running = true;
        StartCoroutine(RunBDDFromSaveState(name));
    }

    #endregion

    #region METHODS

    IEnumerator RunBDD(int offset = 0)
    {
        // From here on, input goes through the BDDPlayer handler, which stays until Stop or the
        // end of the script.
        IControl.SetInputHandler(new BDDPlayer());

        // Without a current save file, saves made during the run go to bdd.xml.
        if (SaveService.CurrentFile == null) {
            SaveService.CurrentFile = "bdd.xml";
            Debug.Log("Forcing saves to bdd.xml");
        }

        // Triples game speed, which also shortens every WaitForSeconds used by the steps; a
        // "speed" step can change it.
        Time.timeScale = 3;

        var startTime = Time.time;
        var currentElement = SelectStartingElement(offset);

        // Lets the player finish any movement and clears pending dialogue before the first step.
        yield return StartCoroutine(HandleMoving()); // waits until player stops moving
        yield return StartCoroutine(HandleIdle());

        // Counting from offset keeps indexes absolute, so a snapshot taken after resuming still
        // points at the right node.
        currentCommandNumber = offset;

        while (currentElement != null)
        {
            // A "noidle" attribute on a step skips both the idle wait before it and the idle wait
            // after it.
            if (currentElement.Attributes?["noidle"] == null)
            {
                yield return StartCoroutine(HandleIdle());
            }

            // Comment and text nodes are not run, but the counter below still advances for them,
            // matching how SelectStartingElement counts.
            if (currentElement is PositionXmlElement statement && CanExecute(statement))
            {
                yield return StartCoroutine(Evaluate(statement));
            }

            if (currentElement.Attributes?["noidle"] == null)
            {
                yield return StartCoroutine(HandleIdle());
            }

            currentElement = currentElement.NextSibling;
            currentCommandNumber++;
        }

        // The elapsed time is in scaled game time, not real time.
        Debug.Log($"ENDED IN {Time.time - startTime}s");

        Running = false;

        IControl.SetInputHandler(new BaseIControlAdapter());
    }

    IEnumerator RunBDDFromSaveState(string name)
    {
        // Loads the checkpoint file so that CurrentSavedLine can read the command number stored in
        // it.
        SaveService.UsingStrategy(SaveService.FileStrategy, () => {
            SaveService.Load(name);
        });

        yield return StartCoroutine(RunBDD(CurrentSavedLine));
    }

    IEnumerator RunBDDFromSnapshot()
    {
        // The key is written only by RunSnapshotAndStop, so a snapshot must have been taken first.
        if (!PlayerPrefs.HasKey("BDD_LastCommandNumber"))
        {
            Debug.LogError("No such snapshot");
            yield break;
        }

        var offset = PlayerPrefs.GetInt("BDD_LastCommandNumber", currentCommandNumber);

        // Loads the save written by RunSnapshotAndStop under the same name.
        SaveService.Load("bdd_snapshot.xml");

        yield return StartCoroutine(RunBDD(offset));
    }

    IEnumerator RunSnapshotAndStop()
    {
        // Waits until nothing blocks saving. The index recorded is the step still in progress, so
        // resuming runs that step again.
        yield return new WaitUntil(() => IsSaveAllowed);
        PlayerPrefs.SetInt("BDD_LastCommandNumber", currentCommandNumber);
        SaveService.Save("bdd_snapshot.xml");
        Stop();
    }

    /// <summary>
    /// Walks offset siblings from the first step; an offset beyond the end gives null, and RunBDD
    /// then runs no steps. Example: offset 2 returns the third sibling node.
    /// </summary>
    XmlNode SelectStartingElement(int offset)
    {
        var currentElement = document.LastChild.FirstChild.FirstChild;

        if (offset == 0)
        {
            return currentElement;
        }

        for (var i = 0; i < offset; ++i)
        {
            currentElement = currentElement.NextSibling;
            if (currentElement == null)
            {
                break;
            }
        }

        return currentElement;
    }

    /// <summary>
    /// A step with an "if" attribute runs only when ConditionParser evaluates that expression as
    /// true.
    /// </summary>
    bool CanExecute(PositionXmlElement statement)
    {
        if (statement.Attributes["if"] == null)
        {
            return true;
        }

        return ConditionParser.ParseExpression(statement.Attributes["if"].Value);
    }

    /// <summary>
    /// choice is a zero-based index into the Buttons under the choices panel, in hierarchy order;
    /// an index past the end throws and ends the step.
    /// </summary>
    IEnumerator HandleChoices(int choice)
    {
        yield return new WaitForSeconds(1);

        Debug.Log("Waiting for a choice...");

        while (!IsChoiceActive)
        {
            yield return null;
        }

        Debug.Log($"Clicking choice {choice}...");

        Singleton<MessageFacade>.Instance.Choices.GetComponentsInChildren<Button>()[choice].onClick.Invoke();

        Debug.Log("Clicked!");

        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// Sends a synthetic right-button click to every IPointerClickHandler on the named object
    /// itself, not its children. A missing object or handler throws.
    /// </summary>
    void RightClick(string path)
    {
        Debug.LogWarning($"Right clicking button {path}...");

        var go = GameObject.Find(path);

        if (go == null)
        {
            throw new Exception("Could not find object with name " + path);
        }

        var iRightClickHandlers = go.GetComponents<IPointerClickHandler>();

        if (iRightClickHandlers.Length == 0)
        {
            throw new Exception("Can't send right click event to " + path);
        }

        var evtData = new PointerEventData(EventSystem.current)
        {
            button = PointerEventData.InputButton.Right,
        };

        foreach (var iRightClickHandler in iRightClickHandlers)
        {
            iRightClickHandler.OnPointerClick(evtData);
        }
    }

    /// <summary>
    /// Uses the Button's onClick when there is a Button. Otherwise it sends OnMouseDown then
    /// OnMouseUp, and a missing receiver is not an error.
    /// </summary>
    void ClickButton(string path)
    {
        Debug.Log($"Clicking button {path}...");

        var go = GameObject.Find(path);

        if (go == null)
        {
            throw new Exception("Could not find object with name " + path);
        }

        var button = go.GetComponent<Button>();

        if (button)
        {
            button.onClick.Invoke();
        }
        else
        {
            go.SendMessage("OnMouseDown", Send.DontRequireReceiver);
            go.SendMessage("OnMouseUp", Send.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Keeps pressing the main button while a dialogue is shown, and stops as soon as a choice
    /// appears so HandleChoices can pick it.
    /// </summary>
    IEnumerator SkipDialogues()
    {
        yield return new WaitForSeconds(0.3f);
        Debug.Log("Waiting idle events...");

        while ((IsDialoguesActive || IsBoxActive) && !IsChoiceActive)
        {
            yield return StartCoroutine(MainButton(0.1f));
        }

        // Clears any press edge left by the last toggle.
        MouseDown = false;

        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Presses through the game's idling state until it ends, a choice appears, or IsInteractible
    /// is set.
    /// </summary>
    IEnumerator HandleIdle()
    {
        yield return new WaitForSeconds(0.3f);
        Debug.Log("Waiting idle events...");

        var minigameHanging = 0f;

        while (GameStateHandler.IsIdling && !IsChoiceActive)
        {
            yield return StartCoroutine(MainButton(0.1f));

            if (!IsDialoguesActive && !IsBoxActive && !UILoader.IsReady)
            {
                // Each pass adds only one frame's scaled deltaTime. At 60 fps and timeScale 3 that
                // is about 0.05, so around 40 passes without dialogue or a ready UILoader end the
                // wait.
                minigameHanging += Time.deltaTime;

                if (minigameHanging > 2f)
                {
                    Debug.LogWarning($"The game is hanging for a while. Probably it's a minigame");
                    break;
                }
            }
            else
            {
                minigameHanging = 0f;
            }

            if (IsInteractible)
            {
                break;
            }
        }
        MouseDown = false;

        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// The 0.3 s waits before and after give movement time to start and settle.
    /// </summary>
    IEnumerator HandleMoving()
    {
        yield return new WaitForSeconds(0.3f);
        Debug.Log("Waiting player to stop...");

        while (IsPlayerMoving)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.3f);
    }

    void LateUpdate()
    {
        // Example: if Mouse turns true between two LateUpdates, MouseDown is true for exactly the
        // next frame and MouseUp stays false.
        MouseDown = !wasMouse && Mouse;
        MouseUp = wasMouse && !Mouse;

        wasMouse = Mouse;
    }

    /// <summary>
    /// Snapshots wait on all four conditions: the game is not idling, GetItem returns 0,
    /// CurrentSong evaluates to 0 and auto-save is enabled.
    /// </summary>
    bool IsSaveAllowed =>
        !GameStateHandler.IsIdling &&
        Global<GameStateHandler>.Instance.GetItem() == 0 &&
        ConditionParser.Parse("CurrentSong").Evaluate() == 0 &&
        GameOptions.AutoSave;

    IEnumerator Evaluate(PositionXmlElement element)
    {
        Debug.Log($"{element.OuterXml} - Line: {element.LineNumber}");

        // Each case waits for what it started. Unknown names are logged and skipped, and the run
        // then goes on to the next step.
        switch (element.Name)
        {
            case "click":
                {
                    yield return null;
                    // The target is found by GameObject.Find with the element text. An inactive or
                    // missing object ends only this step.
                    var go = GameObject.Find(element.InnerText);

                    if (go == null || !go.activeSelf)
                    {
                        Debug.LogError($"COULD NOT FIND {element.InnerText}");
                        yield break;
                    }

                    SelectedCharacter.current = go.GetComponentInChildren<CharacterMouseTrigger>();
                    // The player's movement coroutine is started by name on PlayerMouseController,
                    // towards the character set just above.
                    Player.GetComponent<PlayerMouseController>().StartCoroutine("StartClickMovement");

                    yield return StartCoroutine(HandleMoving());
                    yield return StartCoroutine(HandleIdle());

                    yield return StartCoroutine(HandleIdle());
                }
                break;

            case "teleport":
                {
                    yield return null;
                    var go = GameObject.Find(element.InnerText);

                    if (go == null || !go.activeSelf)
                    {
                        Debug.LogError($"COULD NOT FIND {element.InnerText}");
                        yield break;
                    }

                    var destination = go.transform.position;

                    if (element.Attributes["collider"] != null)
                    {
                        // With a "collider" attribute, the destination is the centre of the
                        // object's Collider2D bounds, not its transform position.
                        destination = go.GetComponent<Collider2D>().bounds.center;
                    }

                    Player.SetDestination(destination);
                    yield return null;

                    yield return StartCoroutine(HandleMoving());
                    yield return StartCoroutine(HandleIdle());

                    yield return StartCoroutine(HandleIdle());
                }
                break;

            case "speed":
                {
                    Time.timeScale = element.InnerText.ToFloat();
                    yield return null;
                }
                break;

            case "wait":
                {
                    // The text must be an integer, because int.Parse throws on a value such as
                    // "1.5". The wait is in scaled seconds.
                    yield return new WaitForSeconds(int.Parse(element.InnerText));
                }
                break;

            case "wait_condition":
                {
                    // The step waits for the condition to become false and then true again. If it
                    // is already false, it only waits until it is true.
                    yield return new WaitWhile(() => ConditionParser.ParseExpression(element.InnerText));
                    yield return new WaitUntil(() => ConditionParser.ParseExpression(element.InnerText));
                }
                break;

            case "idle":
                {
                    Debug.Log("HANDLE IDLE STATE!!!");
                    yield return StartCoroutine(HandleIdle());

                    yield return StartCoroutine(HandleIdle());
                }
                break;

            case "choice":
            case "choices":
                yield return StartCoroutine(HandleChoices(int.Parse(element.InnerText)));
                break;

            case "item":
                {
                    // Items can be used only outside the idling state; in stick mode the step only
                    // presses the Items button.
                    if (GameStateHandler.IsIdling)
                    {
                        Debug.LogError("Can't open item menu since the game is idling... Terminating.");
                        yield break;
                    }

                    if (IControl.Mode == IControl.Modes.Stick)
                    {
                        yield return new WaitForSeconds(1);
                        yield return StartCoroutine(Press("Items"));
                        yield break;
                    }

                    // A failed ownership check is only logged; the menu clicks still happen.
                    if (!ConditionParser.ParseExpression($"I[#{element.InnerText}#]"))
                    {
                        Debug.LogError($"You don't own a {element.InnerText}");
                    }

                    yield return new WaitForSeconds(1);
                    ClickButton("MapMenuCanvas/MenuPanel/OpenItemMenu");
                    yield return new WaitForSeconds(1);
                    ClickButton($"MapMenuCanvas/MenuPanel/ItemsPanel/Scroll View/Viewport/Content/{element.InnerText}");
                    yield return new WaitForSeconds(1);
                }
                break;

            case "song":
                {
                    if (GameStateHandler.IsIdling)
                    {
                        Debug.LogError("Can't sing since the game is idling... Terminating.");
                        yield break;
                    }

                    if (IControl.Mode == IControl.Modes.Stick)
                    {
                        // Stick mode skips singing, because the song buttons are only clicked
                        // through the menu path.
                        yield break;
                    }

                    yield return new WaitForSeconds(1);
                    ClickButton($"MapMenuCanvas/MenuPanel/Songs/{element.InnerText}");
                }
                break;

            case "move":
            {
                // Waits out idling before reading the target, which is a vector parsed from the
                // text by FromString.
                while (GameStateHandler.IsIdling)
                {
                    yield return null;
                }

                var dest = Vector2.zero.FromString(element.InnerText);

                if (element.Attributes["run"] != null)
                {
                    Player.GetComponent<PlayerRunning>().SetRunning(true);
                }

                Player.agent.SetDestination(dest);

                yield return StartCoroutine(HandleMoving());
                yield return StartCoroutine(HandleIdle());
            }
                break;

            case "press":
            {
                // Blank text means two main-button presses, which makes a full click in mouse
                // mode. A "right" attribute sends a right click to the named object instead.
                if (element.InnerText.IsBlank())
                {
                    yield return StartCoroutine(MainButton(0.1f));
                    yield return StartCoroutine(MainButton(0.1f));
                }
                else if (element.Attributes["right"] != null)
                {
                    RightClick(element.InnerText);
                    yield return StartCoroutine(HandleIdle());
                }
                else
                {
                    ClickButton(element.InnerText);
                }

                yield return new WaitForSeconds(0.5f);
            }
                break;

            case "call" :
            {
                // Runs the event of the XMLInterpreter on the named object or one of its parents.
                // A missing object or interpreter throws.
                var interpreter = GameObject.Find(element.InnerText).GetComponentInParent<XMLInterpreter>();
                interpreter.RunEvent();
            }
                break;

            case "skip-dialogues":
                yield return StartCoroutine(SkipDialogues());
                break;

            case "eval":
            {
                ConditionParser.ParseAssignment(element.InnerText).Evaluate();
            }
                break;

            case "refresh":
            {
                // Switching through RUNNING_MINIGAME and back means the state changes even when it
                // was already IDLE.
                Global<GameStateHandler>.Instance.State = GAMESTATES.RUNNING_MINIGAME;
                Global<GameStateHandler>.Instance.State = GAMESTATES.IDLE;
            }
                break;

            case "key":
            {
                // The key name stays readable through KeyPressed for 0.3 s of scaled time.
                KeyPressed = element.InnerText;
                yield return new WaitForSeconds(0.3f);
                KeyPressed = null;
            }
                break;

            case "pause":
            {
                // Waits for a real P key press, so a running script can be held for inspection.
                yield return new WaitUntil(() => Input.GetKeyDown(KeyCode.P));
            }
                break;

            case "checkpoint" :
            {
                if (!Directory.Exists(SnapshotFilesPath))
                {
                    Directory.CreateDirectory(SnapshotFilesPath);
                }

                // The command number is written into the game state before saving, so loading this
                // file with RunFromSaveState resumes at this step.
                ConditionParser.Parse($"{CurrentLineVariable}={currentCommandNumber}").Evaluate();

                SaveService.UsingStrategy(SaveService.FileStrategy, () => {
                    var path = Path.Combine(SnapshotFilesPath, $"E2E_{element.InnerText}.save.xml");

                    try
                    {
                        // A failed save is logged and the run continues.
                        SaveService.Save(path);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                });
            }
                break;

            case "move_mouse" : {

                 break;
             }
            case "release":
                 {

                     break;
                 }
            default:
                Debug.LogErrorFormat("UNKNOW COMMAND {0}", element.Name);
                break;
        }

        yield return null;
    }

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Looked up again on every access, so it follows whatever object Globals.Player refers to.
    /// </summary>
    static PlayerController Player
    {
        get => Globals.Player.GetComponent<PlayerController>();
    }

    static bool IsCursorVisible
    {
        get
        {
            if (_cursor == null)
            {
                _cursor = GlobalBehaviour<CursorHelper>.Instance;
            }

            // Returns true once a CursorHelper instance exists; the instance is cached after it is
            // first found.
            return _cursor;
        }
    }

    static bool IsDialoguesActive
    {
        // Each link is checked with Unity's object-to-bool test, so a missing facade or panel
        // reads as false rather than throwing.
        get => Singleton<MessageFacade>.Instance && Singleton<MessageFacade>.Instance.Message && Singleton<MessageFacade>.Instance.Message.activeSelf;
    }

    static bool IsBoxActive
    {
        get => false;
    }

    static bool IsChoiceActive
    {
        get => Singleton<MessageFacade>.Instance && Singleton<MessageFacade>.Instance.Choices && Singleton<MessageFacade>.Instance.Choices.activeSelf;
    }

    static bool IsPlayerMoving
    {
        get
        {
            // With no player object, the player counts as not moving, so HandleMoving does not
            // wait.
            if (!Globals.Player)
            {
                return false;
            }

            var player = Player;
            return player && player.agent.hasPath;
        }
    }

    #endregion
}

/// <summary>
/// Base for input adapters that read an XML document from Resources.
/// </summary>
public abstract class BDDXML : BDDIControlAdapter
{
    protected XmlDocument document;

    /// <summary>
    /// text is a Resources path. When nothing can be read, an empty document with a UTF-8
    /// declaration and a "captured" root is created instead, so document is never null afterwards.
    /// </summary>
    protected void LoadXml(string text)
    {
        var asset = Resources.Load(text) as TextAsset;
        document = XMLManager.ReadXML(asset);

        if (document == null)
        {
            document = new XmlDocument();
            var decl = document.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            document.AppendChild(decl);
            document.AppendChild(document.CreateElement("captured"));
        }
    }
}

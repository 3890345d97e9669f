using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using MimeDex.Extensions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MimeDex.EventSystem
{
    /// <summary>
    /// Runs a map event's XML script, &lt;event&gt;&lt;page condition="..." auto=""&gt;commands&lt;/page&gt;...&lt;/event&gt;. The active page is
    /// the LAST page whose condition holds (none: always) and that every IPageAttribute accepts, so a default page comes first and
    /// the pages for a held item or song after it. Flags are presence attributes of the page: auto (starts by itself), contact
    /// (starts when the player touches it), parallel (the game is not held while it runs), distance (no walk to it first).
    /// Each element runs through the ICommand of its name, or is &lt;eval&gt;assignment&lt;/eval&gt; or
    /// &lt;call target="binding" method="M"&gt;argument&lt;/call&gt; of an [EventCallable] method (waited for unless async); an if condition or a disabled
    /// attribute skips it.
    /// </summary>
    public class XMLInterpreter : MonoBehaviour, ICommandEvaluator, ITranslatable, CharacterInterface
    {
        /// <summary>Whether a page runs.</summary>
        public enum States
        {
            Not_Started,
            Running
        }

        static Dictionary<string, ICommand> commands;
        static List<IPageAttribute> pageAttributes;
        static List<IStartupEvent> startupEvents;

        [SerializeField] protected TextAsset script;
        [SerializeField] protected BindingDictionary bindings = new BindingDictionary();

        [NonSerialized] XmlNode[] pages;
        [NonSerialized] XmlNode runningPage;

        /// <summary>Raised when the active page may have changed (game state set, a run ended).</summary>
        public event Action OnRefresh;

        public States State { get; private set; }

        public bool CanStart => State == States.Not_Started && CurrentPage != null;

        public bool Interactible => CanStart && HasInteractiveActivation();

        /// <summary>The running page during a run, else the active page (null when none applies).</summary>
        protected XmlNode CurrentPage => runningPage ?? Pages.LastOrDefault(Applies);

        XmlNode[] Pages
        {
            get
            {
                if (pages == null)
                {
                    var document = new XmlDocument();
                    if (script != null)
                    {
                        var settings = new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true };
                        document.Load(XmlReader.Create(new StringReader(script.text), settings));
                    }
                    pages = document.DocumentElement?.SelectNodes("page").Cast<XmlNode>().ToArray() ?? new XmlNode[0];
                }
                return pages;
            }
        }

        protected virtual void Awake()
        {
            startupEvents = startupEvents ?? CreateAll<IStartupEvent>().OrderBy(e => e.Priority).ToList();
            GameStateHandler.StateChanged += OnStateChanged;
        }

        protected virtual void OnDestroy()
        {
            GameStateHandler.StateChanged -= OnStateChanged;
        }

        void OnStateChanged(GAMESTATES value, GAMESTATES oldValue) => OnRefresh?.Invoke();

        void Update()
        {
            if (State == States.Not_Started && HasFlag("auto") && MayStartNow)
            {
                Run();
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Player") && CanStart && HasFlag("contact") && MayStartNow)
            {
                Run();
            }
        }

        bool MayStartNow => HasFlag("parallel") || !GameStateHandler.IsIdling;

        bool Applies(XmlNode page)
        {
            var condition = page.Attributes["condition"]?.Value;
            return (string.IsNullOrWhiteSpace(condition) || ConditionParser.ParseExpression(condition))
                && (pageAttributes = pageAttributes ?? CreateAll<IPageAttribute>().OrderBy(a => a.Priority).ToList()).All(a => a.Evaluate(this, page));
        }

        public bool HasFlag(string flag) => CurrentPage?.Attributes[flag] != null;

        public bool HasInteractiveActivation() => CurrentPage != null && !HasFlag("auto") && !HasFlag("contact");

        /// <summary>Whether the active page's condition contains the text (e.g. "V[1]" for a page that takes the held item).</summary>
        public bool AcceptsCondition(string condition) => CurrentPage?.Attributes["condition"]?.Value.Contains(condition) == true;

        /// <summary>Runs the active page (nothing when it cannot start); onEnd is called in every case.</summary>
        public Coroutine Run(Action onEnd = null) => StartCoroutine(Execute(onEnd));

        public void RunEvent() => Run();

        public IEnumerator StartEvent()
        {
            yield return Run();
        }

        IEnumerator Execute(Action onEnd)
        {
            var page = CurrentPage;
            if (CanStart)
            {
                State = States.Running;
                runningPage = page;
                var interpreterEvent = new InterpreterEvent(this);
                var parameters = Params.Put("event", interpreterEvent);
                GameEventBus.DispatchEvent(GameEventBus.EventNames.PrepareInterpreterEvent, parameters);
                if (!interpreterEvent.Prevented)
                {
                    GameEventBus.DispatchEvent(GameEventBus.EventNames.AdjustInterpreterEventOrientation, parameters);
                }
                if (!interpreterEvent.Prevented)
                {
                    var parallel = HasFlag("parallel");
                    var previous = GameStateHandler.Instance.State;
                    if (!parallel)
                    {
                        GameStateHandler.Instance.State = GAMESTATES.CINEMATIC;
                    }
                    GameEventBus.DispatchEvent(GameEventBus.EventNames.EventNameStart, parameters);
                    yield return RunNodes(page.FirstChild);
                    GameEventBus.DispatchEvent(GameEventBus.EventNames.EndInterpreterEvent, parameters);
                    if (!parallel)
                    {
                        GameStateHandler.Instance.State = previous;
                    }
                    GameEventBus.DispatchEvent(GameEventBus.EventNames.AfterEndInterpreterEvent, parameters);
                }
                runningPage = null;
                State = States.Not_Started;
                OnRefresh?.Invoke();
            }
            onEnd?.Invoke();
        }

        /// <summary>Runs the one node a command hands over (the chosen branch's or the quest's first child).</summary>
        public Coroutine Evaluate(XmlNode node) => StartCoroutine(RunNodes(node, true));

        IEnumerator RunNodes(XmlNode node, bool single = false)
        {
            for (; node != null; node = single ? null : node.NextSibling)
            {
                var condition = node.Attributes?["if"];
                if (node.NodeType != XmlNodeType.Element || node.Attributes["disabled"] != null || (condition != null && !ConditionParser.ParseExpression(condition.Value)))
                {
                    continue;
                }
                var wait = RunNode(node);
                if (wait != null)
                {
                    yield return wait;
                }
            }
        }

        YieldInstruction RunNode(XmlNode node)
        {
            commands = commands ?? CreateAll<ICommand>().ToDictionary(c => c.Name);
            if (commands.TryGetValue(node.Name, out var command))
            {
                return command.Evaluate(node, this, this);
            }
            if (node.Name == "eval")
            {
                ConditionParser.ParseAssignment(node.InnerText).Evaluate();
                return null;
            }
            if (node.Name == "call")
            {
                var target = node.Attributes["target"] != null ? GetBinding<GameObject>(node.Attributes["target"].Value) : gameObject;
                var routine = target != null ? EventCallableInvoker.Call(target, node.Attributes["method"].Value, node.InnerText, false, GetBinding<GameObject>) : null;
                var running = routine != null ? StartCoroutine(routine) : null;
                return node.Attributes["async"] != null ? null : running;
            }
            Debug.LogErrorFormat(this, "Unknown command {0} in {1}", node.Name, name);
            return null;
        }

        /// <summary>The named binding as T (a bound game object gives its component T, a bound component its game object); null when missing.</summary>
        public T GetBinding<T>(string name) where T : Object
        {
            if (name == null || !bindings.TryGetValue(name, out var value) || value == null)
            {
                Debug.LogWarningFormat(this, "No binding {0} in {1}", name, this.name);
                return null;
            }
            var go = value as GameObject ?? (value as Component)?.gameObject;
            return value as T ?? go as T ?? go?.GetComponent<T>();
        }

        static IEnumerable<T> CreateAll<T>() => typeof(T).Assembly.GetTypes()
            .Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
            .Select(t => (T)Activator.CreateInstance(t));
    }

    /// <summary>A run as its lifecycle events carry it (Params "event"); a handler's Prevent cancels it before it starts.</summary>
    public class InterpreterEvent
    {
        public InterpreterEvent(XMLInterpreter interpreter)
        {
            Interpreter = interpreter;
        }

        public XMLInterpreter Interpreter { get; }

        public bool Prevented { get; private set; }

        public void Prevent() => Prevented = true;
    }
}

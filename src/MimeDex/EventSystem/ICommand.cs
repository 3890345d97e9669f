using System.Collections;
using System.Xml;
using UnityEngine;

namespace MimeDex.EventSystem
{
    /// <summary>A script command: runs the elements named Name; the returned instruction (null: none) is waited for.</summary>
    public interface ICommand
    {
        string Name { get; }

        YieldInstruction Evaluate(XmlNode node, ICommandEvaluator evaluator, ITranslatable translatable);
    }

    /// <summary>What runs a script: its coroutines, its named bindings and the running of nested nodes.</summary>
    public interface ICommandEvaluator
    {
        GameObject gameObject { get; }

        Coroutine StartCoroutine(IEnumerator routine);

        /// <summary>Runs the node and its following siblings.</summary>
        Coroutine Evaluate(XmlNode node);

        T GetBinding<T>(string name) where T : Object;
    }

    /// <summary>A rule asked, in Priority order, whether a page whose condition holds may be the active one.</summary>
    public interface IPageAttribute
    {
        int Priority { get; }

        bool Evaluate(XMLInterpreter interpreter, XmlNode page);
    }

    /// <summary>A game-wide hook made once at start (by the first XMLInterpreter's Awake), in Priority order.</summary>
    public interface IStartupEvent
    {
        int Priority { get; }
    }
}

/*
 * Page attribute with priority 1 whose Evaluate returns true for every page.
 */
using System.Xml;

namespace MimeDex.EventSystem
{
    public class PageQuest : IPageAttribute
    {
        public int Priority => 1;

        public bool Evaluate(XMLInterpreter interpreter, XmlNode page)
        {
            return true;
        }
    }
}

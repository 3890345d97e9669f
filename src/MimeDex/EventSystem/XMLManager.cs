using System.IO;
using System.Xml;
using UnityEngine;

namespace MimeDex.EventSystem
{
    /// <summary>Reads XML text assets into documents.</summary>
    public static class XMLManager
    {
        public static XmlDocument ReadXML(TextAsset asset) => ReadXML<XmlDocument>(asset);

        /// <summary>The asset's text as a document (line positions kept); null when there is no asset or its XML is broken.</summary>
        public static T ReadXML<T>(TextAsset asset) where T : XmlDocument, new()
        {
            if (asset == null)
            {
                return null;
            }
            var document = new T();
            try
            {
                document.Load(XmlReader.Create(new StringReader(asset.text)));
            }
            catch (XmlException e)
            {
                Debug.LogError($"{asset.name}: {e.Message}");
                return null;
            }
            return document;
        }
    }
}

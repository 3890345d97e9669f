using System.Xml;

namespace ICSharpCode.WpfDesign.XamlDom
{
    /// <summary>
    /// An XmlDocument that gets a position when elements or attributes are inserted while reading from an XmlReader.
    /// </summary>
    /// <remarks>
    /// Because only text nodes and element nodes have a position in the input stream,
    /// this is equivalent to a document that allows to track the source file location
    /// of all elements and attributes.
    /// </remarks>
    public class PositionXmlDocument : XmlDocument
    {
        /// <summary>
        /// Set only while Load runs, so nodes created at any other time get no position.
        /// </summary>
        IXmlLineInfo lineInfo;
        
        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            return new PositionXmlElement(prefix, localName, namespaceURI, this, lineInfo);
        }
        
        public override XmlAttribute CreateAttribute(string prefix, string localName, string namespaceURI)
        {
            return new PositionXmlAttribute(prefix, localName, namespaceURI, this, lineInfo);
        }
        
        public override void Load(XmlReader reader)
        {
            // Readers that do not implement IXmlLineInfo give null here, so every node then
            // reports HasLineInfo false.
            lineInfo = reader as IXmlLineInfo;
            try {
                base.Load(reader);
            } finally {
                // Cleared even when parsing throws, so later CreateElement or CreateAttribute
                // calls do not copy a stale reader position.
                lineInfo = null;
            }
        }
    }
    
    /// <summary>
    /// An Xml Element that has a position in the input file.
    /// </summary>
    public class PositionXmlElement : XmlElement, IXmlLineInfo
    {
        int lineNumber;
        int linePosition;
        bool hasLineInfo;
        
        internal PositionXmlElement(string prefix, string localName, string namespaceURI,
                                    XmlDocument doc, IXmlLineInfo lineInfo)
            : base(prefix, localName, namespaceURI, doc)
        {
            // The position is read from the reader at the moment the node is created, so it is
            // where the reader stands on that element.
            if (lineInfo != null) {
                this.lineNumber = lineInfo.LineNumber;
                this.linePosition = lineInfo.LinePosition;
                this.hasLineInfo = true;
            }
        }
        
        public bool HasLineInfo()
        {
            return this.hasLineInfo;
        }
        
        /// <summary>
        /// Returns 0 when HasLineInfo is false.
        /// </summary>
        public int LineNumber {
            get {
                return lineNumber;
            }
        }
        
        public int LinePosition {
            get {
                return linePosition;
            }
        }
    }
    
    /// <summary>
    /// An Xml Attribute that has a position in the input file.
    /// </summary>
    public class PositionXmlAttribute : XmlAttribute, IXmlLineInfo
    {
        int lineNumber;
        int linePosition;
        bool hasLineInfo;
        
        internal PositionXmlAttribute(string prefix, string localName, string namespaceURI,
                                      XmlDocument doc, IXmlLineInfo lineInfo)
            : base(prefix, localName, namespaceURI, doc)
        {
            // Same capture as for elements: the attribute takes the reader's position at the
            // moment it is created.
            if (lineInfo != null) {
                this.lineNumber = lineInfo.LineNumber;
                this.linePosition = lineInfo.LinePosition;
                this.hasLineInfo = true;
            }
        }
        
        public bool HasLineInfo()
        {
            return this.hasLineInfo;
        }
        
        public int LineNumber {
            get {
                return lineNumber;
            }
        }
        
        public int LinePosition {
            get {
                return linePosition;
            }
        }
    }

}

// Stand-in for AvalonEdit's highlighting registry and XSHD loader (AvalonEdit is not served here):
// a definition carries the name of its SyntaxDefinition root; nothing is coloured.
using System;
using System.Collections.Generic;
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public class HighlightingManager
    {
        private readonly Dictionary<string, IHighlightingDefinition> byName = new();
        private readonly Dictionary<string, IHighlightingDefinition> byExtension = new(StringComparer.OrdinalIgnoreCase);

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public void RegisterHighlighting(string name, string[] extensions, IHighlightingDefinition highlighting)
        {
            this.byName[name] = highlighting;
            foreach (string extension in extensions)
                this.byExtension[extension] = highlighting;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        public static IHighlightingDefinition Load(XmlReader reader, HighlightingManager resolver)
        {
            reader.MoveToContent();
            if (reader.LocalName != "SyntaxDefinition")
                throw new XmlException("Not a highlighting definition: the root is " + reader.LocalName + ".");
            // Only the name attribute is read and rule sets in the file are ignored, unlike
            // AvalonEdit's loader, which builds a definition that colours text.
            return new XshdDefinition(reader.GetAttribute("name"));
        }

        private class XshdDefinition : IHighlightingDefinition
        {
            public XshdDefinition(string name)
            {
                this.Name = name;
            }

            public string Name { get; }
        }
    }
}

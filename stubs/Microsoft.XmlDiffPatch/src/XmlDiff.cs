// Stand-in for the outside Microsoft.XmlDiffPatch library (no package serves it): only the members
// the configurator calls, written from its callers. It really compares two XML files and writes
// the differences as a diffgram of its own format, which XmlDiffView reads back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.XmlDiffPatch
{
    /// <summary>
    /// What the comparison ignores.
    /// </summary>
    [Flags]
    public enum XmlDiffOptions
    {
        None = 0,
        /// <summary>Children are matched whatever their order.</summary>
        IgnoreChildOrder = 1,
        /// <summary>Elements and attributes are matched by local name only.</summary>
        IgnoreNamespaces = 2,
        /// <summary>Prefixes are not compared.</summary>
        IgnorePrefixes = 4
    }

    /// <summary>
    /// Compares two XML files element by element: attributes, text and children. Comments,
    /// processing instructions, whitespace between elements and namespace declarations are not
    /// compared.
    /// </summary>
    public class XmlDiff
    {
        private readonly XmlDiffOptions options;
        private readonly Dictionary<XmlNode, long> hashes = new Dictionary<XmlNode, long>();

        public XmlDiff(XmlDiffOptions options)
        {
            this.options = options;
        }

        /// <summary>
        /// Compares sourceFile with changedFile and writes the differences to diffgramWriter.
        /// </summary>
        /// <param name="fragments">True when the files hold XML fragments (several top-level elements).</param>
        /// <returns>True when the files are identical.</returns>
        public bool Compare(string sourceFile, string changedFile, bool fragments, XmlWriter diffgramWriter)
        {
            List<XElement> changes = DiffChildren(Load(sourceFile, fragments), Load(changedFile, fragments));

            new XElement(XmlDiffView.DiffgramRoot, new XAttribute("identical", changes.Count == 0 ? "true" : "false"), changes).WriteTo(diffgramWriter);
            diffgramWriter.Flush();

            return changes.Count == 0;
        }

        internal static XmlNode Load(string fileName, bool fragments)
        {
            XmlDocument document = new XmlDocument { XmlResolver = null };

            if (!fragments)
            {
                document.Load(fileName);
                return document;
            }

            XmlDocumentFragment fragment = document.CreateDocumentFragment();
            fragment.InnerXml = System.IO.File.ReadAllText(fileName);
            return fragment;
        }

        internal static List<XmlElement> Elements(XmlNode parent)
        {
            return parent.ChildNodes.OfType<XmlElement>().ToList();
        }

        internal static List<XmlAttribute> Attributes(XmlElement element)
        {
            return element.Attributes.Cast<XmlAttribute>().Where(a => a.Prefix != "xmlns" && a.Name != "xmlns").ToList();
        }

        internal static string Text(XmlElement element)
        {
            return string.Concat(element.ChildNodes.OfType<XmlCharacterData>().Where(n => n is XmlText || n is XmlCDataSection || n is XmlSignificantWhitespace).Select(n => n.Value));
        }

        private string Key(XmlNode node)
        {
            string key = (options & XmlDiffOptions.IgnoreNamespaces) != 0 ? node.LocalName : node.NamespaceURI + "|" + node.LocalName;
            return (options & (XmlDiffOptions.IgnoreNamespaces | XmlDiffOptions.IgnorePrefixes)) != 0 ? key : node.Prefix + ":" + key;
        }

        /// <summary>
        /// A hash of the whole subtree, the same for equal subtrees (children in any order when
        /// IgnoreChildOrder is set).
        /// </summary>
        private long Hash(XmlElement element)
        {
            long hash;

            if (hashes.TryGetValue(element, out hash))
            {
                return hash;
            }

            hash = StableHash(Key(element) + "\u0001" + Text(element));

            foreach (string attribute in Attributes(element).Select(a => Key(a) + "=" + a.Value).OrderBy(a => a, StringComparer.Ordinal))
            {
                hash = hash * 31 + StableHash(attribute);
            }

            IEnumerable<long> children = Elements(element).Select(Hash);

            foreach (long child in (options & XmlDiffOptions.IgnoreChildOrder) != 0 ? children.OrderBy(c => c) : children)
            {
                hash = hash * 37 + child;
            }

            hashes[element] = hash;
            return hash;
        }

        private static long StableHash(string text)
        {
            long hash = 1125899906842597L;

            foreach (char c in text)
            {
                hash = hash * 131 + c;
            }

            return hash;
        }

        /// <summary>
        /// Pairs the child elements of source and target and returns the diffgram entries: node
        /// (a changed pair), remove (a source child without partner) and add (a new target child).
        /// </summary>
        private List<XElement> DiffChildren(XmlNode source, XmlNode target)
        {
            List<XmlElement> sourceChildren = Elements(source);
            List<XmlElement> targetChildren = Elements(target);
            int[] partner = Enumerable.Repeat(-1, sourceChildren.Count).ToArray();
            bool[] used = new bool[targetChildren.Count];

            if ((options & XmlDiffOptions.IgnoreChildOrder) != 0)
            {
                // Equal subtrees first, then the same element with the most attributes in common.
                for (int i = 0; i < sourceChildren.Count; i++)
                {
                    int j = Enumerable.Range(0, targetChildren.Count).FirstOrDefault(k => !used[k] && Hash(targetChildren[k]) == Hash(sourceChildren[i]), -1);
                    Pair(partner, used, i, j);
                }

                for (int i = 0; i < sourceChildren.Count; i++)
                {
                    if (partner[i] < 0)
                    {
                        int j = Enumerable.Range(0, targetChildren.Count).Where(k => !used[k] && Key(targetChildren[k]) == Key(sourceChildren[i]) && Similar(sourceChildren[i], targetChildren[k]))
                            .OrderByDescending(k => Common(sourceChildren[i], targetChildren[k])).FirstOrDefault(-1);
                        Pair(partner, used, i, j);
                    }
                }
            }
            else
            {
                for (int i = 0; i < Math.Min(sourceChildren.Count, targetChildren.Count); i++)
                {
                    Pair(partner, used, i, Key(sourceChildren[i]) == Key(targetChildren[i]) ? i : -1);
                }
            }

            List<XElement> changes = new List<XElement>();

            for (int i = 0; i < sourceChildren.Count; i++)
            {
                if (partner[i] < 0)
                {
                    changes.Add(new XElement("remove", new XAttribute("index", i + 1)));
                }
                else
                {
                    XElement change = DiffElement(sourceChildren[i], targetChildren[partner[i]], i + 1);

                    if (change != null)
                    {
                        changes.Add(change);
                    }
                }
            }

            for (int j = 0; j < targetChildren.Count; j++)
            {
                if (!used[j])
                {
                    changes.Add(new XElement("add", XElement.Load(new XmlNodeReader(targetChildren[j]))));
                }
            }

            return changes;
        }

        private static void Pair(int[] partner, bool[] used, int i, int j)
        {
            if (j >= 0)
            {
                partner[i] = j;
                used[j] = true;
            }
        }

        private int Common(XmlElement source, XmlElement target)
        {
            return Attributes(source).Count(a => Attributes(target).Any(b => Key(b) == Key(a) && b.Value == a.Value));
        }

        /// <summary>
        /// Elements of the same name are taken as one changed element when they share an
        /// attribute value, or when neither has attributes (e.g. two Val elements).
        /// </summary>
        private bool Similar(XmlElement source, XmlElement target)
        {
            return Common(source, target) > 0 || (source.Attributes.Count == 0 && target.Attributes.Count == 0);
        }

        /// <summary>
        /// The differences of a pair of elements, or null when they are equal.
        /// </summary>
        private XElement DiffElement(XmlElement source, XmlElement target, int index)
        {
            if (Hash(source) == Hash(target))
            {
                return null;
            }

            List<XElement> changes = new List<XElement>();
            List<XmlAttribute> sourceAttributes = Attributes(source);
            List<XmlAttribute> targetAttributes = Attributes(target);

            foreach (XmlAttribute attribute in sourceAttributes)
            {
                XmlAttribute changed = targetAttributes.FirstOrDefault(a => Key(a) == Key(attribute));

                if (changed == null || changed.Value != attribute.Value)
                {
                    changes.Add(new XElement("attribute", new XAttribute("name", attribute.Name), new XAttribute("old", attribute.Value),
                        changed == null ? null : new XAttribute("new", changed.Value)));
                }
            }

            foreach (XmlAttribute attribute in targetAttributes.Where(a => !sourceAttributes.Any(b => Key(b) == Key(a))))
            {
                changes.Add(new XElement("attribute", new XAttribute("name", attribute.Name), new XAttribute("new", attribute.Value)));
            }

            if (Text(source) != Text(target))
            {
                changes.Add(new XElement("text", new XAttribute("old", Text(source)), new XAttribute("new", Text(target))));
            }

            changes.AddRange(DiffChildren(source, target));

            return changes.Count == 0 ? null : new XElement("node", new XAttribute("index", index), changes);
        }
    }
}

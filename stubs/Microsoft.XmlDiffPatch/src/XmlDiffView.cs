// Stand-in for the outside Microsoft.XmlDiffPatch library (no package serves it): only the members
// the configurator calls, written from its callers. XmlDiffView reads the diffgram that XmlDiff
// wrote against the original file, lists each change with its chain of parent elements
// (Changes) and renders the list as HTML.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.XmlDiffPatch
{
    public enum ChangeKind
    {
        /// <summary>Attributes or text of an element changed.</summary>
        Changed,
        /// <summary>The node is new in the changed file.</summary>
        Added,
        /// <summary>The node is missing from the changed file.</summary>
        Removed
    }

    /// <summary>
    /// A change; Parent is the change object of the enclosing element of the original file (null
    /// at the top).
    /// </summary>
    public class ChangeObject
    {
        public ChangeKind Kind { get; set; }

        /// <summary>Name of the node (for a text change, of its element).</summary>
        public string Name { get; set; }

        public ChangeObject Parent { get; set; }

        /// <summary>Text or XML before the change (empty when added).</summary>
        public string OldValue { get; set; }

        /// <summary>Text or XML after the change (null when removed).</summary>
        public string NewValue { get; set; }
    }

    /// <summary>
    /// An element of the original file: changed, removed, or an ancestor of a change. Attributes
    /// holds all its attributes with their old and new values.
    /// </summary>
    public class ChangeElementObject : ChangeObject
    {
        public List<ChangeAttributeObject> Attributes { get; set; }
    }

    public class ChangeAttributeObject
    {
        public string AttributeName { get; set; }

        /// <summary>Value in the original file (empty for an added attribute).</summary>
        public string OldValue { get; set; }

        /// <summary>Value in the changed file (null for a removed attribute).</summary>
        public string NewValue { get; set; }
    }

    public class XmlDiffView
    {
        internal const string DiffgramRoot = "xmldiff";

        public XmlDiffView()
        {
            Changes = new List<ChangeObject>();
        }

        /// <summary>
        /// The changes in document order; an element's own change comes before the changes of its
        /// children.
        /// </summary>
        public List<ChangeObject> Changes { get; private set; }

        /// <summary>
        /// Reads the original file and the diffgram XmlDiff.Compare wrote for it.
        /// </summary>
        public void Load(XmlReader sourceXml, XmlReader diffgram)
        {
            XmlDocument source = new XmlDocument { XmlResolver = null };
            source.Load(sourceXml);

            Changes.Clear();
            Apply(source, null, XElement.Load(diffgram));
        }

        private void Apply(XmlNode sourceParent, ChangeElementObject parent, XElement diffParent)
        {
            List<XmlElement> children = XmlDiff.Elements(sourceParent);

            // The node, remove and add entries; attribute and text entries belong to the parent.
            foreach (XElement entry in diffParent.Elements().Where(e => e.Name != "attribute" && e.Name != "text"))
            {
                if (entry.Name == "add")
                {
                    XElement added = entry.Elements().First();
                    Changes.Add(new ChangeObject { Kind = ChangeKind.Added, Name = added.Name.LocalName, Parent = parent, OldValue = string.Empty, NewValue = added.ToString() });
                    continue;
                }

                XmlElement element = children[(int)entry.Attribute("index") - 1];
                ChangeElementObject change = new ChangeElementObject
                {
                    Name = element.Name,
                    Parent = parent,
                    OldValue = entry.Name == "remove" ? element.OuterXml : XmlDiff.Text(element),
                    NewValue = entry.Name == "remove" ? null : XmlDiff.Text(element),
                    Kind = entry.Name == "remove" ? ChangeKind.Removed : ChangeKind.Changed,
                    Attributes = XmlDiff.Attributes(element).Select(a => new ChangeAttributeObject { AttributeName = a.Name, OldValue = a.Value, NewValue = entry.Name == "remove" ? null : a.Value }).ToList()
                };

                foreach (XElement attribute in entry.Elements("attribute"))
                {
                    string name = (string)attribute.Attribute("name");
                    ChangeAttributeObject item = change.Attributes.FirstOrDefault(a => a.AttributeName == name);

                    if (item == null)
                    {
                        change.Attributes.Add(item = new ChangeAttributeObject { AttributeName = name, OldValue = string.Empty });
                    }

                    item.NewValue = (string)attribute.Attribute("new");
                }

                XElement text = entry.Element("text");

                if (text != null)
                {
                    change.NewValue = (string)text.Attribute("new");
                }

                if (entry.Name == "remove" || entry.Elements("attribute").Any() || text != null)
                {
                    Changes.Add(change);
                }

                Apply(element, change, entry);
            }
        }

        /// <summary>
        /// Writes the changes as an HTML page: each with its path from the top element, the kind of
        /// change and the old and new values.
        /// </summary>
        public void GetHtml(TextWriter htmlOutput)
        {
            htmlOutput.WriteLine("<html><head><title>XML differences</title></head><body>");
            htmlOutput.WriteLine("<table border=\"1\"><tr><th>Element</th><th>Change</th><th>Old</th><th>New</th></tr>");

            foreach (ChangeObject change in Changes)
            {
                ChangeElementObject element = change as ChangeElementObject;
                IEnumerable<ChangeAttributeObject> attributes = element == null ? Enumerable.Empty<ChangeAttributeObject>() : element.Attributes.Where(a => a.OldValue != a.NewValue);
                string old = change.Kind == ChangeKind.Changed ? string.Join(" ", attributes.Select(a => a.AttributeName + "=\"" + a.OldValue + "\"")) + (change.OldValue != change.NewValue ? " " + change.OldValue : string.Empty) : change.OldValue;
                string @new = change.Kind == ChangeKind.Changed ? string.Join(" ", attributes.Select(a => a.AttributeName + "=\"" + a.NewValue + "\"")) + (change.OldValue != change.NewValue ? " " + change.NewValue : string.Empty) : change.NewValue;

                htmlOutput.WriteLine("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>", WebUtility.HtmlEncode(Path(change)), change.Kind, WebUtility.HtmlEncode(old), WebUtility.HtmlEncode(@new));
            }

            htmlOutput.WriteLine("</table></body></html>");
        }

        private static string Path(ChangeObject change)
        {
            List<string> names = new List<string>();

            for (ChangeObject item = change; item != null; item = item.Parent)
            {
                ChangeElementObject element = item as ChangeElementObject;
                ChangeAttributeObject key = element == null ? null : element.Attributes.FirstOrDefault(a => a.AttributeName == "name" || a.AttributeName == "id" || a.AttributeName == "inst");
                names.Insert(0, key == null ? item.Name : string.Format("{0}[{1}={2}]", item.Name, key.AttributeName, key.OldValue));
            }

            return string.Join("/", names);
        }
    }
}

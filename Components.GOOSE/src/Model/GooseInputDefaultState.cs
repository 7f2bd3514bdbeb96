using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IEC61850.SCL;

namespace Components.GOOSE.Model
{
    /// <summary>
    /// The state each GOOSE input takes by default (while it receives nothing valid), kept in the
    /// REASON_GOOSE_INPUTS private section as &lt;GooseInputs&gt;&lt;Input name="Ind1" state="OFF"/&gt;...
    /// </summary>
    public class GooseInputDefaultState
    {
        private const string SECTION = "GOOSE INPUTS";
        private const string ROOT = "GooseInputs";
        private const string INPUT = "Input";

        private tPrivate data;

        /// <summary>
        /// State of each input: States[0] is the state of Ind1.
        /// </summary>
        public List<string> States { get; private set; }

        /// <summary>
        /// Every one of the count inputs starts at defaultState; the section sets those it holds.
        /// </summary>
        public GooseInputDefaultState(tPrivate data, int count, string defaultState)
        {
            this.data = data;
            States = Enumerable.Repeat(defaultState, count).ToList();

            string text = PrivateSection.Read(data, SECTION);
            if (text == null)
                return;

            foreach (XElement input in XElement.Parse(text).Elements(INPUT))
            {
                int index = Components.IEC61850.Util.Utility.GetIndIndex((string)input.Attribute("name"));
                string state = (string)input.Attribute("state");

                if (index >= 1 && index <= count && !string.IsNullOrEmpty(state))
                    States[index - 1] = state;
            }
        }

        /// <summary>
        /// Writes the states into the private section they were read from.
        /// </summary>
        public bool Save()
        {
            XElement root = new XElement(ROOT);
            for (int i = 0; i < States.Count; i++)
            {
                root.Add(new XElement(INPUT, new XAttribute("name", "Ind" + (i + 1)), new XAttribute("state", States[i])));
            }

            return PrivateSection.Write(data, SECTION, root.ToString());
        }
    }
}

/*
 * Holds a latch's enabled flag and its chosen reset element, and can copy another latch.
 */
using Components.Logic.Model;

namespace Components.Logic.Objects
{
    public class LatchObject
    {

        public bool IsEnabled { get; set;}
        public LogicElement SelectedReset { get; set; }

        public LatchObject()
        {
            IsEnabled = false;
            SelectedReset = null;
        }

        public LatchObject(LatchObject other)
        {
            IsEnabled = other.IsEnabled;
            // Builds a new LogicElement from the source's reset instead of reusing the reference;
            // a null reset stays null.
            SelectedReset = other.SelectedReset == null ? null : new LogicElement(other.SelectedReset);
        }
    }
}

/*
 * Event arguments that carry a single read-only text value.
 */
using System;

namespace Components.Logic.View
{   
    public class TextEventArg : EventArgs
    {
        public readonly string text;

        public TextEventArg(string text)
        {
            this.text = text;
        }
    }

}

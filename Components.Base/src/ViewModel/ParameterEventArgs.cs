using System;

namespace Components.Base.ViewModel
{
    /// <summary>
    /// Event arguments that carry the values a view model hands to its view (the dialog to open,
    /// the field to focus, the dialog result...).
    /// </summary>
    public class ParameterEventArgs : EventArgs
    {
        /// <summary>
        /// The values, in the order they were given; empty when none was given.
        /// </summary>
        public object[] Parameters { get; private set; }

        public ParameterEventArgs(params object[] parameters)
        {
            Parameters = parameters ?? new object[] { null };
        }
    }
}

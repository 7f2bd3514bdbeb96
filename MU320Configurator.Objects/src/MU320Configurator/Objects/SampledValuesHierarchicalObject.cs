using System.Collections.Generic;

namespace MU320Configurator.Objects
{
    /// <summary>
    /// This class object stores the information for a node on the
    /// Sampled Values treeview control.
    /// </summary>
    public class SampledValuesHierarchicalObject
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Children property. Value: A list of
        /// child objects.
        /// </summary>
        public List<SampledValuesHierarchicalObject> Children { get; set; }
        /// <summary>
        /// Gets or sets the Parent property. Value: This node's 
        /// parent node.
        /// </summary>
        public SampledValuesHierarchicalObject Parent { get; set; }
        /// <summary>
        /// Gets or sets the SampledValue property. Value: The sampled
        /// value object that this treeview node represents.
        /// </summary>
        public SampledValueObject SampledValue { get; set; }
        /// <summary>
        /// Gets or sets the Text property. Value: The text that is 
        /// displayed for the node on the treeview.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the description of the board.
        /// </summary>
        public string BoardDescription { get; set; }

        #endregion
    }
}

using System;

namespace MU320Configurator.Objects
{
	/// <summary>
	/// Digital association object
	/// </summary>
	public class DAAssociation
	{
		/// <summary>
		/// Digital association
		/// </summary>
		public string DAName { get; set; }

		/// <summary>
		/// Is asssociated
		/// </summary>
		public bool IsAssociated { get; set; }

		/// <summary>
		/// Slot index
		/// </summary>
		public int? Index { get; set; }
		/// <summary>
		/// Free text for the input; unlike Index it carries no null state of its own.
		/// </summary>
		public string Input { get; set; }
    }
}

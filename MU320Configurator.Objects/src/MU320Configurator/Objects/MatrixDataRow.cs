/*
 * Plain record of one matrix row: its header plus a list of cell statuses.
 */
using MU320Configurator.Util;
using System.Collections.Generic;

namespace MU320Configurator.Objects
{
	/// <summary>
	/// Matrix Data Row
	/// </summary>
	public class MatrixDataRow
	{
		public List<MatrixStatus> Row { get; set; }

		public MatrixRowHeader RowHeader { get; set; }
    }
}

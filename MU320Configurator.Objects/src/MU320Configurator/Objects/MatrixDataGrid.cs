/*
 * Plain container pairing a matrix's column headers with its data rows.
 */
using System.Collections.Generic;
namespace MU320Configurator.Objects
{
    public class MatrixDataGrid
    {
        public List<MatrixColumnHeader> ColumnHeaders { get; set; }
        public List<MatrixDataRow> Rows { get; set; }
    }
}

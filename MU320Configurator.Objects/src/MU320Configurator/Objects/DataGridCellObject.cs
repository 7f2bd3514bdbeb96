/*
 * Plain data holder for one grid cell: its column and row position, group and function text, a
 * header flag and a list of groups.
 */
using System.Collections.Generic;

namespace MU320Configurator.Objects
{
    public class DataGridCellObject
    {
        public int Column { get; set; }
        public int Row { get; set; }
        public string Group { get; set; }
        public string Function { get; set; }
        public bool IsHeader { get; set; }
		public List<object> Groups { get; set; }
    }
}

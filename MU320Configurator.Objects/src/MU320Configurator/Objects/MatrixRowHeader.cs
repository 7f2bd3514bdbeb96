/*
 * Describes a matrix row's caption and grouping, its index and tooltip, and the linked SCL
 * external reference.
 */
using IEC61850.SCL;
using System;

namespace MU320Configurator.Objects
{
    public class MatrixRowHeader
    {
        public string Caption { get; set; }
        public string GroupName { get; set; }
        public string ItemName { get; set; }
        public tExtRef ExtRef { get; set; }
        public int Index { get; set; }
        public string ToolTip { get; set; }
    }
}

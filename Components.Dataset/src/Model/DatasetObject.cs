using System.Collections.Generic;
using IEC61850.SCL;

namespace Components.Dataset.Model
{
    /// <summary>
    /// A dataset of a logical device: its name, description and members.
    /// </summary>
    public class DatasetObject
    {
        public string DatasetName { get; set; }
        public string DatasetDesc { get; set; }
        public List<tFCDA> ListFCDA { get; set; }
    }
}

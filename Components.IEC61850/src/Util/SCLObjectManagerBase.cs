using System.Collections.Generic;
using System.Linq;
using IEC61850.SCL;

namespace Components.IEC61850.Util
{
    /// <summary>
    /// Finds logical devices and nodes in a loaded SCL.
    /// </summary>
    public class SCLObjectManagerBase
    {
        /// <summary>
        /// Every logical device of every IED and access point of the SCL.
        /// </summary>
        public static List<tLDevice> GetAllDevices(OpenSCL.Object sclObject)
        {
            if (sclObject == null || sclObject.Devices == null)
                return new List<tLDevice>();

            return sclObject.Devices
                .Where(o => o.AccessPoint != null)
                .SelectMany(o => o.AccessPoint)
                .Where(o => o.Server != null && o.Server.LDevice != null)
                .SelectMany(o => o.Server.LDevice)
                .ToList();
        }

        /// <summary>
        /// The LN of the first IED found by LD instance, prefix, class and instance; an absent
        /// prefix equals an empty one. Null when there is none.
        /// </summary>
        internal static tLN GetLN(OpenSCL.Object sclObject, string ldInst, string prefix, string lnClass, string lnInst)
        {
            tIED ied = sclObject != null && sclObject.Devices != null ? sclObject.Devices.FirstOrDefault() : null;
            if (ied == null || ied.AccessPoint == null)
                return null;

            tLDevice device = ied.AccessPoint
                .Where(o => o.Server != null && o.Server.LDevice != null)
                .SelectMany(o => o.Server.LDevice)
                .FirstOrDefault(o => o.inst == ldInst);

            if (device == null || device.LN == null)
                return null;

            return device.LN.FirstOrDefault(o => o.lnClass == lnClass && o.inst == lnInst && (o.prefix ?? string.Empty) == (prefix ?? string.Empty));
        }
    }
}

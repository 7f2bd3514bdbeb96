using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using NLog;

namespace Components.Base.Util
{
    /// <summary>
    /// Helpers shared by the components: file hashes, validation of network parameters and
    /// access to properties by name.
    /// </summary>
    public static class Utility
    {
        private static Logger logger = LogManager.GetLogger("Components.Base.Util.Utility");

        private const string BYTE = "(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])";

        /// <summary>
        /// The MD5 of the file as md5sum writes it (lowercase hex). With logErrors a failure is
        /// logged and gives an empty string; without, the exception reaches the caller.
        /// </summary>
        public static string GetMd5Hash(string fileName, bool logErrors)
        {
            try
            {
                using (MD5 md5 = MD5.Create())
                using (FileStream stream = File.OpenRead(fileName))
                {
                    return Convert.ToHexString(md5.ComputeHash(stream)).ToLowerInvariant();
                }
            }
            catch (Exception ex) when (logErrors)
            {
                logger.ErrorException(string.Format("Unable to compute the MD5 of {0}", fileName), ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// True for a dotted IPv4 address: four numbers 0-255 without leading zeros.
        /// </summary>
        public static bool ValidateIpAddress(string ip)
        {
            return ip != null && Regex.IsMatch(ip, string.Format(@"^{0}(\.{0}){{3}}$", BYTE));
        }

        /// <summary>
        /// True for an APPID written "0x" and one to four hex digits, e.g. "0x4000".
        /// </summary>
        public static bool ValidateAppId(string appId)
        {
            return appId != null && Regex.IsMatch(appId, "^0x[0-9a-fA-F]{1,4}$");
        }

        /// <summary>
        /// True for a MAC address as SCL writes it: six hex pairs joined by '-', e.g.
        /// "01-0C-CD-04-00-01".
        /// </summary>
        public static bool ValidateMACAddress(string mac)
        {
            return mac != null && Regex.IsMatch(mac, "^[0-9a-fA-F]{2}(-[0-9a-fA-F]{2}){5}$");
        }

        /// <summary>
        /// True for a VLAN id in decimal, 0 to 4095.
        /// </summary>
        public static bool ValidateVlanId(string vlanId)
        {
            int value;
            return vlanId != null && Regex.IsMatch(vlanId, "^[0-9]{1,4}$") && int.TryParse(vlanId, out value) && value <= 4095;
        }

        /// <summary>
        /// True for a VLAN priority, 0 to 7.
        /// </summary>
        public static bool ValidateVlanPriority(string priority)
        {
            return priority != null && Regex.IsMatch(priority, "^[0-7]$");
        }

        /// <summary>
        /// The value of the named public property of obj.
        /// </summary>
        public static object GetPropValue(object obj, string propertyName)
        {
            return Property(obj, propertyName).GetValue(obj, null);
        }

        /// <summary>
        /// Sets the named public property of obj.
        /// </summary>
        public static void SetPropValue(object obj, string propertyName, object value)
        {
            Property(obj, propertyName).SetValue(obj, value, null);
        }

        private static PropertyInfo Property(object obj, string propertyName)
        {
            PropertyInfo property = obj.GetType().GetProperty(propertyName);
            if (property == null)
                throw new ArgumentException(string.Format("{0} has no property {1}", obj.GetType().Name, propertyName), "propertyName");
            return property;
        }
    }
}

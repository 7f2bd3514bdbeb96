/*
 * Stores a list of flags for each binary-output slot as comma-separated text in the active
 * configuration's private parameters. Read parses the entry for one slot. Write replaces that
 * entry, creating the BinaryOutputs section when it is absent.
 */
using MU320Configurator.MU320Connections;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using NLog;
using System.Collections.Generic;
using System.Linq;

namespace MU320Configurator.Model
{
    public static class IsCommandOnly
    {
        /// <summary>
        /// Splits on commas and keeps empty parts. Any part that is not a boolean, including an
        /// empty one, becomes true, so "True,,x,False" gives true, true, true, false.
        /// </summary>
        private static List<bool> Parse(string msg)
        {
            var parameters = msg.Split(new[] { separator }, System.StringSplitOptions.None).ToList();
            return parameters.ConvertAll(boolConverter);
        }

        /// <summary>
        /// Returns an empty list when there is no configuration, no BinaryOutputs, no entry for
        /// slotId, or any other exception, so an empty result does not tell these cases apart.
        /// </summary>
        public static List<bool> Read(string slotId)
        {
            try
            {
                var parameter = Parameters.ActiveConfiguration.PrivateParameters;
                if (parameter != null && parameter.BinaryOutputs != null)
                {
                    var slotArray = parameter.BinaryOutputs.Slot;
                    var slot = slotArray.First(obj => obj.id == slotId);
                    return Parse(slot.IsCommandOnly);
                }

                return new List<bool>();
            }
            catch
            {
                return new List<bool>();
            }
        }

        private static string Serialize(List<bool> vector)
        {
            // Each boolean is joined by its ToString text, for example True,False, which Parse
            // reads back.
            return string.Join(separator, vector);
        }

        /// <summary>
        /// Replaces or adds the entry for this slot and keeps the entries sorted by id. Returns
        /// false only when the active configuration or its private parameters cannot be read.
        /// </summary>
        public static bool Write(string slotId, List<bool> vector)
        {
            reasonparameters_t parameter = null;
            try
            {
                parameter = Parameters.ActiveConfiguration.PrivateParameters;
            }
            catch
            {
                return false;
            }

            if (parameter == null)
            {
                return false;
            }

            // Force generation of BinaryOutputs if not previously present
            var binaryOutputs = parameter.BinaryOutputs ?? new binaryOutputs_t();
            var slotList = (binaryOutputs.Slot == null) ? new List<slot_t>() : binaryOutputs.Slot.ToList();
            // Dropping any existing entry with this id before adding keeps at most one entry per
            // slot.
            slotList = slotList.Where(obj => obj.id != slotId).ToList();
            slotList.Add(new slot_t
            {
                id = slotId,
                IsCommandOnly = Serialize(vector)
            });
            // string.Compare uses the current culture, so ids are ordered alphabetically, for
            // example C before D.
            slotList.Sort((x, y) => string.Compare(x.id, y.id));
            binaryOutputs.Slot = slotList.ToArray();
            parameter.BinaryOutputs = binaryOutputs;
            return true;
        }

        private static readonly string separator = ",";
        private static readonly System.Converter<string, bool> boolConverter = (string text) =>
        {
            bool result = true;
            return System.Boolean.TryParse(text, out result) ? result : true;
        };
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.Base.Util
{
    /// <summary>
    /// Enum helpers.
    /// </summary>
    public static class EnumUtil
    {
        /// <summary>
        /// Every value of the enum T once, in value order (a name that aliases another
        /// value adds nothing).
        /// </summary>
        public static List<T> Enumerators<T>() where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Distinct().ToList();
        }

        /// <summary>
        /// The member of T named exactly value, or defaultValue when there is none (numbers are
        /// not taken as members).
        /// </summary>
        public static T ParseEnum<T>(this string value, T defaultValue) where T : struct, Enum
        {
            if (string.IsNullOrEmpty(value) || !Enum.IsDefined(typeof(T), value))
                return defaultValue;
            return (T)Enum.Parse(typeof(T), value);
        }
    }
}

/*
 * Returns the DescriptionAttribute text attached to an enum member, or null when there is none;
 * the generic overload first parses a member name into the enum type, then defers to the extension
 * method.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DalraNor.Common
{
    public static class EnumHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDescription(this Enum value)
        {
            // ToString yields the member name, so unnamed values (for example a combined flags
            // value like "Read, Write" or a bare number) find no field and return null.
            var f = value.GetType().GetField(value.ToString());
            if (f == null)
            {
                return null;
            }

            return ((DescriptionAttribute)f.GetCustomAttribute(typeof(DescriptionAttribute)))?.Description;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getDescription<T>(string key) where T : Enum
        {
            // Enum.Parse is case-sensitive and throws on unknown names.
            return ((Enum)Enum.Parse(typeof(T), key)).GetDescription();
        }
    }
}

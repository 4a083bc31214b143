/*
 * Extension helpers that read the DescriptionAttribute text of an enum value, taken either from
 * the value itself or from its member name.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ExtensionMethods
{
    public static class EnumHelper
    {  /*
           * 扩展方法描述
           * this Enum 等同于 public static string GetDescription(this Enum value)
           */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());  // 获取指定的字段

            // A value with no single named member, such as combined flags or an undefined number,
            // has no matching field, so null comes back; null is also returned when the member has
            // no description.
            if (field == null)
            {
                return null;
            }
            var attr = field.GetCustomAttribute(typeof(DescriptionAttribute));
            return ((DescriptionAttribute)attr)?.Description;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getDescription<T>(string key) where T : Enum
        {
             // Enum.Parse is case-sensitive here and throws on an unknown name.
             return GetDescription((T)Enum.Parse(typeof(T), key));
        }

    }
}

using System.Collections.Generic;

namespace DalraNor.Utils
{
    /// <summary>
    /// The add-in's string resources: the messages and mode keys Selete asks for by key.
    /// </summary>
    public static class ResourceRead
    {
        /// <summary>
        /// Keys are looked up with the default comparer, which is ordinal and case-sensitive.
        /// </summary>
        static readonly Dictionary<string, string> values = new Dictionary<string, string>
        {
            { "OrderBySizeValue", "size" },
            { "OrderByTypeValue", "type" },
            { "OrderByFillColorValue", "fillColor" },
            { "Settings_ansShapeSize", "尺寸" },
            { "Settings_ansShapeType", "类型" },
            { "Settings_ansFillColor", "填充颜色" },
            { "orderByBadSelection_Allone", "请先选中一个图形，才能按" },
            { "orderByNotShapes_Allone", "选中的不是图形，无法按" },
            { "orderByBadSelectionBack", "选择" },
            { "SelectedGroup", "所选图形的填充方式无法按" },
            { "orderByBadSelectionForGroup", "选择，组合请先取消组合" },
            { "SelectedR=", "请先选择图形或幻灯片" },
            { "CustomTitle", "选择工具" },
        };

        public static string ResourceValue(string key)
        {
            // A key not listed above throws KeyNotFoundException. It never falls back to the key
            // or to null.
            return values[key];
        }
    }
}

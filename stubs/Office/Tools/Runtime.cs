// Plain stand-in for the VSTO runtime (Microsoft.VisualStudio.Tools.Applications.Runtime): the
// attribute the generated ThisAddIn class carries.
using System;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>Marks the class the loader starts, with its index among the startup objects.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index) { Index = index; }
        public int Index { get; }
    }
}

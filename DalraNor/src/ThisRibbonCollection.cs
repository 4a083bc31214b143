namespace DalraNor
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Security.Permissions;
    using Microsoft.Office.Tools.Ribbon;
    
    [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
    [DebuggerNonUserCode()]
    internal sealed class ThisRibbonCollection : RibbonCollectionBase
    {
        
        internal Menu Ribbon1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetRibbon<Menu>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ThisRibbonCollection(RibbonFactory factory) : 
                base(factory)
        {
        }
    }
}

using System;
using System.Runtime.CompilerServices;

namespace DalraNor
{
    using System;
    using System.CodeDom.Compiler;
    using Microsoft.Office.Tools.Ribbon;

    [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0"), global::System.Diagnostics.DebuggerNonUserCode]
    internal sealed class Globals
    {

        #region Globals
        
        private static ThisAddIn _ThisAddIn;

        private static Microsoft.Office.Tools.Factory _factory;

        private static ThisRibbonCollection _ThisRibbonCollection;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _ThisAddIn;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if ((_ThisAddIn == null))
                {
                    _ThisAddIn = value;
                }
                else
                {
                    throw new System.NotSupportedException();
                }
            }
        }

        internal static Microsoft.Office.Tools.Factory Factory
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _factory;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if ((_factory == null))
                {
                    _factory = value;
                }
                else
                {
                    throw new System.NotSupportedException();
                }
            }
        }

        internal static ThisRibbonCollection Ribbons
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if ((_ThisRibbonCollection == null))
                {
                    _ThisRibbonCollection = new ThisRibbonCollection(Globals.Factory.GetRibbonFactory());
                }
                return _ThisRibbonCollection;
            }
        }
        #endregion

    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace DalraNor
{
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing.Imaging;
    using System.Resources;
    using System.Security.Permissions;
    using System.Xml.Linq;
    using Microsoft.Office.Tools;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;

    [StartupObject(0), PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : AddInBase
    {
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        private object missing = Type.Missing;
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        internal PowerPoint.Application Application;

        private Dictionary<int, List<int>> taskPaneMap = new Dictionary<int, List<int>>();
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        internal CustomTaskPaneCollection CustomTaskPanes;
        internal CustomTaskPane layoutTaskPane;
        internal CustomTaskPane treeTaskPane;

        [DebuggerNonUserCode, GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        public ThisAddIn(Microsoft.Office.Tools.Factory factory, IServiceProvider serviceProvider) :
                base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            Globals.Factory = factory;
        }


        #region -- func --
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveTaskPanes(PowerPoint.Presentation Pres)
        {
            int Hwnd = Globals.ThisAddIn.Application.ActiveWindow.HWND;

            // Clear existing taskpanes
            if (taskPaneMap.ContainsKey(Hwnd))
            {
                taskPaneMap.TryGetValue(Hwnd, out List<int> taskPaneIds);

                List<int> tempIndexes = new List<int>();
                for (int i = 0; i < this.CustomTaskPanes.Count; i++)
                {
                    var taskPaneHash = this.CustomTaskPanes[i].GetHashCode();
                    if (taskPaneIds.Contains(taskPaneHash))
                    {
                        tempIndexes.Add(i);
                    }
                }

                tempIndexes.Reverse();

                foreach (int id in tempIndexes)
                {
                    this.CustomTaskPanes.RemoveAt(id);
                }

                tempIndexes.Clear();


                taskPaneMap.Remove(Hwnd);
            }
        }

        /// <summary>
        /// タスクウィンドウの追加
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddTaskPanes(PowerPoint.Presentation Pres, PowerPoint.DocumentWindow Wn)
        {
            // Initialize タスクウィンドウ操作対象
            layoutTaskPane = AddTaskPane<DesignTaskPane>("Design", (tsp, userControl)
                =>
            {
                tsp.Width = (int)((Screen.PrimaryScreen.Bounds.Width) * 0.16);
                tsp.Visible = true;
                tsp.DockPositionChanged += userControl.dockPositionChanged;
            }
            );
            treeTaskPane = AddTaskPane<TreeTaskPane>("Navigation",
            ((tsp, userControl) =>
            {
                tsp.Width = (int)((Screen.PrimaryScreen.Bounds.Width) * 0.15);
                tsp.Visible = false;
                tsp.DockPositionRestrict = Microsoft.Office.Core.MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoHorizontal;
                tsp.VisibleChanged +=
                    (s, e) =>
                    {
                        if (tsp.Visible)
                        {
                            userControl.createTree();
                        }
                    };
            })
            );
        }

        /// <summary>
        /// タスクウィンドウの追加(Presentation数毎、PowerPoint.Application毎でなくMapつくって対応)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CustomTaskPane AddTaskPane<T>(string title, Action<CustomTaskPane, T> init = null) where T : UserControl, new()
        {
            PowerPoint.DocumentWindows windows = Globals.ThisAddIn.Application.Windows;
            PowerPoint.DocumentWindow cw = Globals.ThisAddIn.Application.ActiveWindow;
            int Hwnd = cw.HWND;

            // initialize task panes
            if (!taskPaneMap.ContainsKey(Hwnd))
            {
                taskPaneMap.Add(Hwnd, new List<int>());
            }
            taskPaneMap.TryGetValue(Hwnd, out List<int> taskPaneIds);

            CustomTaskPane ret = null;
            if (windows.Count > 0)
            {
                ret = CustomTaskPanes.Where((c) =>
                {
                    if (c.Control is T)
                    {
                        int HashCode = c.GetHashCode();
                        return taskPaneIds.Contains(HashCode);
                    }
                    return false;
                }).FirstOrDefault();

                if (ret == null)
                {
                    var userControl = new T();
                    var customTaskPane = CustomTaskPanes.Add(userControl, title, cw);
                    if (init != null)
                    {
                        init(customTaskPane, userControl);
                    }
                    int customTaskPaneHash = customTaskPane.GetHashCode();
                    taskPaneIds.Add(customTaskPaneHash);
                    ret = customTaskPane;
                }
            }
            return ret;
        }
        #endregion

        
        #region VSTO で生成されたコード
        
        [MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Advanced), DebuggerNonUserCode]
        private bool IsCached(string MemberName)
        {
            return base.DataHost.IsCached(this, MemberName);
        }

        [MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Advanced), DebuggerNonUserCode]
        private bool NeedsFill(string MemberName)
        {
            return base.DataHost.NeedsFill(this, MemberName);
        }

        [MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Advanced), DebuggerNonUserCode]
        private void StartCaching(string MemberName)
        {
            base.DataHost.StartCaching(this, MemberName);
        }

        [MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Advanced), DebuggerNonUserCode]
        private void StopCaching(string MemberName)
        {
            base.DataHost.StopCaching(this, MemberName);
        }

        [MethodImpl(MethodImplOptions.NoInlining), Browsable(false), GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = base.GetHostItem<PowerPoint.Application>(typeof(PowerPoint.Application), "Application");
            Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining), Browsable(false), GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [MethodImpl(MethodImplOptions.NoInlining), Browsable(false), GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        private void InitializeCachedData()
        {
            if (base.DataHost == null)
            {
                return;
            }
            if (base.DataHost.IsCacheInitialized)
            {
                base.DataHost.FillCachedData(this);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        private void InitializeData()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        private void BindToData()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "TaskPaneCollection", "TaskPaneCollection", this);
        }

        [MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        private void InitializeComponents()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        protected override void OnShutdown()
        {
            ((IDisposable)this.CustomTaskPanes).Dispose();
            base.OnShutdown();
        }
        
        
#pragma warning disable

        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0"), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        private void InternalStartup()
        {
            Startup += new EventHandler(ThisAddIn_Startup);
            Shutdown += new EventHandler(ThisAddIn_Shutdown);
        }

        /// <summary>
        /// Each activated window gets its task panes, a closing presentation loses them, and the
        /// window selection is passed on to the Design pane.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            Application.WindowActivate += AddTaskPanes;
            Application.PresentationClose += RemoveTaskPanes;
            Application.WindowSelectionChange += Application_WindowSelectionChange;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Application_WindowSelectionChange(PowerPoint.Selection Sel)
        {
            (layoutTaskPane?.Control as DesignTaskPane)?.App_WindowSelectionChange(Sel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining), GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return Globals.Factory.GetRibbonFactory().CreateRibbonManager(new Microsoft.Office.Tools.Ribbon.IRibbonExtension[] { new Menu() });
        }
        #endregion

    }
}

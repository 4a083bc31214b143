// Plain stand-in for the VSTO runtime (Microsoft.Office.Tools): custom task panes. A pane holds
// its UserControl, title, window, size and dock position, and raises VisibleChanged and
// DockPositionChanged when those change; showing a pane creates its control, as Office does when
// it puts the control on screen (which raises the control's Load). Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public class CustomTaskPane : IDisposable
    {
        private bool visible;
        private MsoCTPDockPosition dockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;

        internal CustomTaskPane(UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            Window = window;
        }

        public UserControl Control { get; }
        public string Title { get; }
        public object Window { get; }
        /// <summary>
        /// Width and Height are stored without checks here, unlike VSTO, which throws when Width is
        /// set on a top- or bottom-docked pane or Height on a side-docked one.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        public MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }

        public event EventHandler VisibleChanged;
        public event EventHandler DockPositionChanged;

        public bool Visible
        {
            get => visible;
            set
            {
                if (visible == value) return;
                visible = value;
                if (visible && !Control.Created) Control.CreateControl();
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public MsoCTPDockPosition DockPosition
        {
            get => dockPosition;
            set
            {
                if (dockPosition == value) return;
                dockPosition = value;
                DockPositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose() => Control.Dispose();
    }

    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, IDisposable
    {
        private readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();

        internal CustomTaskPaneCollection() { }

        public int Count => panes.Count;
        public CustomTaskPane this[int index] => panes[index];

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            var pane = new CustomTaskPane(control, title, window);
            panes.Add(pane);
            return pane;
        }

        public void RemoveAt(int index)
        {
            var pane = panes[index];
            panes.RemoveAt(index);
            pane.Dispose();
        }

        public void BeginInit() { }
        public void EndInit() { }

        public void Dispose()
        {
            while (panes.Count > 0) RemoveAt(panes.Count - 1);
        }

        public IEnumerator<CustomTaskPane> GetEnumerator() => panes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

// Plain stand-in for the VSTO runtime (Microsoft.Office.Tools.Ribbon): the ribbon designer's
// classes with only the members the add-in calls, under the names Microsoft documents (in the
// real runtime the controls and RibbonFactory are interfaces; here they are classes). The ribbon
// manager gives Office the ribbon's customUI XML; raising Load and a control's Click is Office's
// part (its onLoad/onAction callbacks), done here by a host through RibbonManager.OnLoad/OnAction.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonUIEventArgs : EventArgs
    {
        internal RibbonUIEventArgs() { }
    }

    public class RibbonControlEventArgs : EventArgs
    {
        internal RibbonControlEventArgs() { }
    }

    /// <summary>A ribbon the Office application can load (RibbonBase).</summary>
    public interface IRibbonExtension { }

    public abstract class RibbonComponent : Component
    {
        public string Name { get; set; }
        // Layout batching of the designer code; the stand-in lays nothing out.
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        public bool Visible { get; set; } = true;
    }

    public class RibbonButton : RibbonControl
    {
        internal RibbonButton() { }
        public string Label { get; set; }
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public RibbonControlSize ControlSize { get; set; }
        public string SuperTip { get; set; }
        public event RibbonControlEventHandler Click;
        internal void OnClick() => Click?.Invoke(this, new RibbonControlEventArgs());
    }

    public class RibbonMenu : RibbonControl
    {
        internal RibbonMenu() { }
        public string Label { get; set; }
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public RibbonControlSize ControlSize { get; set; }
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonBox : RibbonControl
    {
        internal RibbonBox() { }
    }

    public class RibbonGroup : RibbonComponent
    {
        internal RibbonGroup() { }
        public string Label { get; set; }
        public bool Visible { get; set; } = true;
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonTab : RibbonComponent
    {
        internal RibbonTab() { }
        public string Label { get; set; }
        public RibbonPosition Position { get; set; }
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    /// <summary>Where a tab goes among the built-in ones, e.g. after the Office id "TabHome".</summary>
    public class RibbonPosition
    {
        internal RibbonPosition(string officeId) { OfficeId = officeId; }
        public string OfficeId { get; }
    }

    public class RibbonPositionBuilder
    {
        internal RibbonPositionBuilder() { }
        public RibbonPosition AfterOfficeId(string officeId) => new RibbonPosition(officeId);
    }

    public class RibbonBase : RibbonComponent, IRibbonExtension
    {
        public RibbonBase(RibbonFactory factory) { Factory = factory; }
        public RibbonFactory Factory { get; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public event RibbonUIEventHandler Load;
        public event EventHandler Close;
        internal void OnLoad() => Load?.Invoke(this, new RibbonUIEventArgs());
        internal void OnClose() => Close?.Invoke(this, EventArgs.Empty);
    }

    public class RibbonFactory
    {
        internal readonly List<RibbonBase> ribbons = new List<RibbonBase>();

        internal RibbonFactory() { }

        public RibbonPositionBuilder RibbonPosition { get; } = new RibbonPositionBuilder();
        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
        public RibbonMenu CreateRibbonMenu() => new RibbonMenu();
        public RibbonBox CreateRibbonBox() => new RibbonBox();

        public IRibbonExtensibility CreateRibbonManager(IRibbonExtension[] ribbons)
        {
            this.ribbons.AddRange(ribbons.OfType<RibbonBase>());
            return new RibbonManager(ribbons.OfType<RibbonBase>().ToList());
        }
    }

    public class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;
        protected RibbonCollectionBase(RibbonFactory factory) { this.factory = factory; }
        protected T GetRibbon<T>() where T : RibbonBase => factory.ribbons.OfType<T>().FirstOrDefault();
    }

    /// <summary>
    /// The object Office loads the ribbon through. GetCustomUI gives the ribbon XML with the
    /// controls' current labels; OnLoad, OnAction and Dispose are what Office does through the
    /// customUI callbacks and at unload (the host's part).
    /// </summary>
    public sealed class RibbonManager : IRibbonExtensibility, IDisposable
    {
        private static readonly XNamespace ns = "http://schemas.microsoft.com/office/2009/07/customui";
        private readonly List<RibbonBase> ribbons;

        internal RibbonManager(List<RibbonBase> ribbons) { this.ribbons = ribbons; }

        public string GetCustomUI(string RibbonID)
        {
            var tabs = ribbons.Where(r => r.RibbonType == RibbonID).SelectMany(r => r.Tabs).Select(t =>
                new XElement(ns + "tab", Attrs(t.Name, t.Label, true), new XAttribute("insertAfterMso", t.Position?.OfficeId ?? ""),
                    t.Groups.Select(g => new XElement(ns + "group", Attrs(g.Name, g.Label, g.Visible), g.Items.Select(Control)))));
            return new XElement(ns + "customUI", new XAttribute("onLoad", "OnLoad"),
                new XElement(ns + "ribbon", new XElement(ns + "tabs", tabs))).ToString();
        }

        private static XElement Control(RibbonControl c)
        {
            switch (c)
            {
                case RibbonButton b:
                    // Image, ShowImage, ControlSize and SuperTip are not written into the XML in
                    // this stub, unlike VSTO, whose ribbon shows the picture, the large size and
                    // the tip.
                    return new XElement(ns + "button", Attrs(b.Name, b.Label, b.Visible), new XAttribute("onAction", "OnAction"));
                case RibbonMenu m:
                    return new XElement(ns + "menu", Attrs(m.Name, m.Label, m.Visible), m.Items.Select(Control));
                default:
                    // Any control that is not a button or a menu becomes an empty box in this
                    // stub, unlike VSTO, where a RibbonBox lays out its own Items.
                    return new XElement(ns + "box", Attrs(c.Name, null, c.Visible));
            }
        }

        private static IEnumerable<XAttribute> Attrs(string id, string label, bool visible)
        {
            yield return new XAttribute("id", id);
            if (label != null) yield return new XAttribute("label", label);
            if (!visible) yield return new XAttribute("visible", "false");
        }

        public void OnLoad() => ribbons.ForEach(r => r.OnLoad());

        /// <summary>Raises Click on the button whose Name is controlId.</summary>
        public void OnAction(string controlId)
        {
            var button = ribbons.SelectMany(r => r.Tabs).SelectMany(t => t.Groups).SelectMany(g => Flatten(g.Items))
                .OfType<RibbonButton>().FirstOrDefault(b => b.Name == controlId);
            if (button == null) throw new ArgumentException("no ribbon button " + controlId, nameof(controlId));
            button.OnClick();
        }

        private static IEnumerable<RibbonControl> Flatten(IEnumerable<RibbonControl> items) =>
            items.SelectMany(c => c is RibbonMenu m ? new[] { c }.Concat(Flatten(m.Items)) : new[] { c });

        public void Dispose()
        {
            foreach (var r in ribbons)
            {
                r.OnClose();
                r.Dispose();
            }
        }
    }
}

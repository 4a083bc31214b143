/*
 * Shows the shapes of the active PowerPoint slide as a WPF tree inside a WinForms user control,
 * and lets the user show, hide, select and restack them. createTree clears the tree and rebuilds
 * it from the shapes a ShapesTraverse walk reports, with one row per shape built by createItem and
 * group members nested under their group's row. Each row keeps its shape and controls in a
 * TreeViewDataContext, which setAction reads to restyle the row after each visibility change. The
 * show, hide and z-order buttons change shapes first and then call createTree, so the rows are
 * rebuilt from the changed slide.
 */
using DalraNor.Common;
using DalraNor.WpfControl;
using Microsoft.Office.Interop.PowerPoint;
using System;
using System.Collections.Generic;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TreeView = System.Windows.Controls.TreeView;

using DalraNor.Utils;
using System.Windows.Controls;
using Core = Microsoft.Office.Core;
using System.Windows;
using TreeViewItem = System.Windows.Controls.TreeViewItem;
using System.Linq;
using MessageBox = System.Windows.Forms.MessageBox;

namespace DalraNor
{
    public class TreeTaskPane : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Brushes and icons shared by every row. The hover handlers compare backgrounds by
        /// reference against these instances, so a row counts as highlighted only if it holds this
        /// highlightColor object itself, not an equal new brush.
        /// </summary>
        private struct TreeViewInfo
        {
            public static BitmapImage showImage = Tools.getBitmapImage("icon-show.png");
            public static BitmapImage hideImage = Tools.getBitmapImage("icon-hide.png");
            public static SolidColorBrush showTextColor = Tools.getHexColor("#2b3c43");
            public static SolidColorBrush hideTextColor = Tools.getHexColor("#90a6b2");
            public static SolidColorBrush highlightColor = Tools.getHexColor("#a370cc");
            public static SolidColorBrush hoverColor = Tools.getHexColor("#e6d1f0");
            public static SolidColorBrush defaultColor = Tools.getHexColor("#FFFFFF");
        }
        private TreeView treeView;
        /// <summary>
        /// Shape whose row should come back selected after the next rebuild; set by setZOrder and
        /// matched by Id in createItem.
        /// </summary>
        private Microsoft.Office.Interop.PowerPoint.Shape selectShape = null;
        /// <summary>
        /// Result of the last ShapesTraverse run, used by the show and hide buttons.
        /// </summary>
        Microsoft.Office.Interop.PowerPoint.Shape[] drawnShapes = new Microsoft.Office.Interop.PowerPoint.Shape[0];
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private DalraNor.WpfControl.TreeUserControl treeUserControl1;

        public TreeTaskPane()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Wires the hosted WPF control only once the form loads; until then treeView is null and
        /// createTree returns without drawing. Show and Hide change every shape from the last
        /// rebuild, then rebuild so each row's icon and text color match.
        /// </summary>
        private void treeTaskPane_Load(object sender, EventArgs e)
        {
            this.treeView = treeUserControl1.TreeView;
            this.treeUserControl1.ShowButton.Click += (c, _e) =>
            {
                toggleShape(true); createTree(); };
            this.treeUserControl1.HideButton.Click += (c, _e) =>
            { toggleShape(false); createTree(); };
            this.treeUserControl1.MoveUp.Click += (c, _e) =>
            {
                setZOrder(Core.MsoZOrderCmd.msoBringForward);
            };
            this.treeUserControl1.MoveDown.Click += (c, _e) =>
            {
                setZOrder(Core.MsoZOrderCmd.msoSendBackward);
            };
        }

        /// <summary>
        /// Restacks the shape of the selected row by one step, remembers it in selectShape and
        /// rebuilds the tree, so the moved shape's row is selected again in its new position. With
        /// no row selected it only shows a message box.
        /// </summary>
        private void setZOrder(Core.MsoZOrderCmd zOrder)
        {
            TreeViewItem treeViewItem = this.treeView.SelectedValue as TreeViewItem;
            if (treeViewItem != null)
            {
                TreeViewDataContext dataContext = (TreeViewDataContext)treeViewItem.DataContext;
                dataContext.shape.ZOrder(zOrder);
                selectShape = dataContext.shape;
                createTree();
            }
            else
            {
                MessageBox.Show("请选择要操作的对象");
            }
        }

        private void toggleShape(bool value)
        {
            // drawnShapes stays empty until createTree has run through Run at least once. It holds
            // the shapes from the last rebuild, so a shape added to the slide after that is not
            // toggled.
            foreach (Microsoft.Office.Interop.PowerPoint.Shape item in drawnShapes)
            {
                item.Visible = value ? Core.MsoTriState.msoTrue : Core.MsoTriState.msoFalse;
            }
        }

        public void createTree()
        {
            if (AddInInfo.app != null && this.treeView != null)
            {
                try
                {
                    this.treeView.Items.Clear();//先清空已经绘制好的内容

                    // itemList is a stack of parent collections, starting with the tree root. Each
                    // new row goes into the collection on top; a group row's own Items is pushed
                    // after the row is added so later shapes nest under it, and EndEvent pops the
                    // top. For example with a group G: G goes into the root, G.Items is pushed,
                    // the next shapes land under G, and once an EndEvent pops G.Items the next
                    // shape lands in the root again.
                    List<ItemCollection> itemList = new List<ItemCollection> { treeView.Items };

                    ShapesTraverse shapesTraverse = new ShapesTraverse();


                    shapesTraverse.EndEvent += () => { itemList.RemoveAt(itemList.Count - 1); };
                    drawnShapes = shapesTraverse.Run((range, isGroup) =>
                    {
                        var item = this.createItem(range);
                        itemList.LastOrDefault().Add(item);
                        if (isGroup) itemList.Add(item.Items);
                    });
                }
                catch (Exception ex)
                {
                    // Any failure during the walk is logged, and the tree keeps whatever rows were
                    // added before it.
                    Log.WriteLog(ex.Message, "绘制树列表报错了");
                }
            }
        }

        /// <summary>
        /// Builds one row: an icon and the shape's name in a horizontal panel, with a
        /// TreeViewDataContext linking them to the shape. The row starts expanded, and selected
        /// when its shape has the same Id as selectShape; if any step throws, a message box shows
        /// the error and the partly built row is still returned.
        /// </summary>
        public TreeViewItem createItem(Microsoft.Office.Interop.PowerPoint.Shape shape)
        {
            TreeViewItem treeViewItem = new TreeViewItem();

            var shapeName = shape.Name;
            shape.Name = shapeName;

            StackPanel stackPanel = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new System.Windows.Thickness() { Top = 4, Bottom = 4 },
            };

            System.Windows.Controls.Image icon = new System.Windows.Controls.Image()
            {
                Height = 18,
                Width = 18,
                Margin = new System.Windows.Thickness() { Right = 8 },
            };

            var textBlock = new TextBlock()
            {
                FontSize = 12,
                Text = shapeName,
            };

            stackPanel.Background = TreeViewInfo.defaultColor;
            stackPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
            stackPanel.VerticalAlignment = VerticalAlignment.Stretch;
            stackPanel.MinWidth = 350;

            try
            {
                icon.MouseDown += (_, e) =>
              {
                  // Marking the event handled stops it from bubbling to the panel's MouseDown, so
                  // clicking the icon toggles visibility without selecting the shape.
                  e.Handled = true;
                  this.toggleAction(treeViewItem);
                  // visible is read after the toggle, so it is the parent's new state. Every child
                  // row is then set to that same state, and its icon is disabled while the parent
                  // is hidden.
                  bool visible = shape.Visible == Core.MsoTriState.msoTrue;
                  foreach (var item in treeViewItem.Items)
                  {
                      var child = item as TreeViewItem;
                      if (child != null)
                      {
                          ((TreeViewDataContext)child.DataContext).icon.IsEnabled = visible;
                          this.toggleAction(child, visible);
                      }
                  }
              };

                // The data context must be set before setAction, which reads it to pick the icon
                // and colors.
                treeViewItem.DataContext = new TreeViewDataContext()
                {
                    stack = stackPanel,
                    shape = shape,
                    icon = icon,
                    textBlock = textBlock,
                };

                this.setAction(treeViewItem);

                stackPanel.Children.Add(icon);
                stackPanel.Children.Add(textBlock);

                // Hover coloring is skipped while the row holds the highlight brush, so moving the
                // mouse over or off a selected row keeps it highlighted.
                stackPanel.MouseEnter += (sender, e) =>
                {
                    if (((System.Windows.Controls.StackPanel)sender).Background != TreeViewInfo.highlightColor)
                    {
                        ((System.Windows.Controls.StackPanel)sender).Background = TreeViewInfo.hoverColor;
                        textBlock.Background = TreeViewInfo.hoverColor;
                    }
                };
                stackPanel.MouseLeave += (sender, e) =>
                {
                    if (((System.Windows.Controls.StackPanel)sender).Background != TreeViewInfo.highlightColor)
                    {
                        ((System.Windows.Controls.StackPanel)sender).Background = TreeViewInfo.defaultColor;
                        textBlock.Background = TreeViewInfo.defaultColor;
                    }
                };
                // Clicking a visible shape's row highlights it and selects that shape on the
                // current slide, looked up by name through Shapes.Range. Rows of hidden shapes do
                // nothing on click.
                stackPanel.MouseDown += (sender, e) =>
                {
                    if (shape.Visible == Core.MsoTriState.msoTrue)
                    {
                        ((System.Windows.Controls.StackPanel)sender).Background = TreeViewInfo.highlightColor;
                        textBlock.Background = TreeViewInfo.highlightColor;
                        ((Microsoft.Office.Interop.PowerPoint.Slide)AddInInfo.app.ActiveWindow.View.Slide).Shapes.Range(new string[] { shape.Name }).Select(Core.MsoTriState.msoTrue);
                    }
                };
                treeViewItem.Header = stackPanel;
                treeViewItem.IsExpanded = true;
                // When selectShape is null the left side is null and the comparison is false for
                // any shape, so no row is preselected.
                if (selectShape?.Id == shape?.Id)
                {
                    treeViewItem.IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return treeViewItem;
        }
        /// <summary>
        /// Restyles a row from its shape: the show icon and show text color when Visible is
        /// msoTrue, otherwise the hide icon and hide text color, so any other state counts as
        /// hidden.
        /// </summary>
        public void setAction(TreeViewItem treeViewItem)
        {
            TreeViewDataContext dataContext = (TreeViewDataContext)treeViewItem.DataContext;

            if (dataContext.shape.Visible == Core.MsoTriState.msoTrue)
            {
                dataContext.icon.Source = TreeViewInfo.showImage;
                dataContext.textBlock.Foreground = TreeViewInfo.showTextColor;
            }
            else
            {
                dataContext.icon.Source = TreeViewInfo.hideImage;
                dataContext.textBlock.Foreground = TreeViewInfo.hideTextColor;
            }
            //选中层级时，在对应的层级部分显示已选中高亮区域
            try
            {
                // Highlights the row when any selected shape has the same name. The loop uses i +
                // 1 because ShapeRange indexing starts at 1. A row that matches no selected shape
                // is reset to the default background only if it is not already highlighted, so an
                // earlier highlight is kept. Any exception while reading the selection is
                // swallowed and the row keeps its visibility styling.
                var selection = DalraNor.Utils.AddInInfo.app.ActiveWindow.Selection;
                if (selection != null)
                {
                    var shapeRange = selection.ShapeRange;
                    for (int i = 0; i < shapeRange.Count; i++)
                    {
                        if (shapeRange[i + 1].Name == dataContext.shape.Name)
                        {
                            dataContext.stack.Background = TreeViewInfo.highlightColor;
                            dataContext.textBlock.Background = TreeViewInfo.highlightColor;
                            continue;
                        }
                        else
                        {
                            if (dataContext.stack.Background != TreeViewInfo.highlightColor)
                            {
                                dataContext.stack.Background = TreeViewInfo.defaultColor;
                            }
                            continue;
                        }
                    }
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Flips visibility: only msoFalse becomes msoTrue, and any other state becomes msoFalse.
        /// The row is restyled at once.
        /// </summary>
        public void toggleAction(TreeViewItem treeViewItem)
        {
            TreeViewDataContext dataContext = (TreeViewDataContext)treeViewItem.DataContext;
            dataContext.shape.Visible = dataContext.shape.Visible == Core.MsoTriState.msoFalse ? Core.MsoTriState.msoTrue : Core.MsoTriState.msoFalse;
            this.setAction(treeViewItem);
        }

        /// <summary>
        /// Sets visibility to a given state; the icon handler uses it to make child rows follow
        /// their parent.
        /// </summary>
        public void toggleAction(TreeViewItem treeViewItem, bool value)
        {
            TreeViewDataContext dataContext = (TreeViewDataContext)treeViewItem.DataContext;
            dataContext.shape.Visible = value ? Core.MsoTriState.msoTrue : Core.MsoTriState.msoFalse;
            this.setAction(treeViewItem);
        }

        /// <summary>
        /// Links a row to its shape and controls and is stored as each TreeViewItem's DataContext.
        /// The fields are references, so the copies made when it is cast back still change the same
        /// controls.
        /// </summary>
        public struct TreeViewDataContext
        {
            public System.Windows.Controls.StackPanel stack;
            public Microsoft.Office.Interop.PowerPoint.Shape shape;
            public System.Windows.Controls.Image icon;
            public System.Windows.Controls.TextBlock textBlock;
        }

        /// <summary>
        /// Releases the designer container when disposing managed resources, then lets the base
        /// control dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.treeUserControl1 = new DalraNor.WpfControl.TreeUserControl();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(360, 900);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.treeUserControl1;
            // 
            // TreeTaskPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.elementHost1);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MinimumSize = new System.Drawing.Size(360, 900);
            this.Name = "TreeTaskPane";
            this.Size = new System.Drawing.Size(0, 0);
            this.Load += new System.EventHandler(this.treeTaskPane_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}

/*
 * A WPF user control that shows a grouped palette of thumbnail entries and reports clicks by name.
 * The constructor fills a ViewModel with a fixed list of Data categories, each holding imgData
 * entries, and then makes it the DataContext so the XAML bindings read from it. Mouse enter and
 * leave handlers flip an entry's hover flag and repaint its button, and a mouse-down on an image
 * raises OnClick with that entry's src string. Once loaded, the control switches its hosting
 * window to software rendering.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// LayoutUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class LayoutUserControl : UserControl
    {
        /// <summary>
        /// Default handed to the Orientation metadata; it is read once when OrientationProperty is
        /// registered, so changing this field later does not change the registered default.
        /// </summary>
        public static string defaultOrientation = "";
        /// <summary>
        /// Registered with BindsTwoWayByDefault, so a binding on Orientation that sets no Mode also
        /// pushes changes back to its source.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(string), typeof(LayoutUserControl), new FrameworkPropertyMetadata(defaultOrientation, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// CLR wrapper over OrientationProperty; bindings and styles set the dependency property
        /// directly, so logic added to these accessors would be bypassed by them.
        /// </summary>
        public string Orientation
        {
            get { return (string)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        /// <summary>
        /// Public and assignable; the constructor creates it and later passes this same instance to
        /// DataContext.
        /// </summary>
        public ViewModel viewModel;
        public LayoutUserControl()
        {
            // Created ahead of InitializeComponent, so viewModel is already non-null while the
            // XAML elements are being built.
            this.viewModel = new ViewModel();
            this.InitializeComponent();
            // Each Add makes one category, and categories keep the order they are added in. The
            // three-argument imgData form dims an entry: ("封面页1", "floor43", 1) gives counts 1 and
            // opacity 0.5, while the two-argument form gives counts 0 and opacity 1.
            viewModel.dataList.Add(new Data()
            {
                label = "封面页",
                images = new List<imgData>{
                    new imgData("封面页1", "floor43", 1),//title0
                    new imgData("封面页2", "zgt3", 1),//title1
                    new imgData("封面页3", "scene2", 1),//title2
                    new imgData("封面页4", "title002", 1),//title3
                    new imgData("封面页5", "star3", 1),//title4
                    new imgData("封面页6", "title005", 1)//title5
                }
            });
            // Mixes both forms: the entries given a count of 1 are drawn at opacity 0.5, and the
            // others stay fully opaque.
            viewModel.dataList.Add(new Data()
            {
                label = "内容页",
                images = new List<imgData>{
                    new imgData("内容页1", "mulu2"),//content0
                    new imgData("内容页2", "content1", 1),//content1
                    new imgData("内容页3", "zgt1"),//content2
                    new imgData("内容页4", "hotel2", 1),//content3
                    new imgData("内容页5", "pic-group-1")//content4
                }
            });
            viewModel.dataList.Add(new Data()
            {
                label = "数据页",
                images = new List<imgData>{
                    new imgData("数据页1", "data1"),//data0
                    new imgData("数据页2", "table1"),//data1
                    new imgData("数据页3", "data3"),//data2
                    new imgData("数据页4", "column1"),//data3
                    new imgData("数据页5", "chart1"),//data4
                    new imgData("数据页6", "chart3")//data5
                }
            });
            viewModel.dataList.Add(new Data()
            {
                label = "标尾页",
                images = new List<imgData>{
                    new imgData("标尾页1", "islide4", 1),//end0
                    new imgData("标尾页2", "islide", 1)//end1
                }
            });
            viewModel.dataList.Add(new Data()
            {
                label = "预设布局",
                images = new List<imgData>{
                    new imgData("预设布局1", "preset1", 1),//preset0
                    new imgData("预设布局2", "preset2", 1)//preset1
                }
            });
            viewModel.dataList.Add(new Data()
            {
                label = "更多布局",
                images = new List<imgData>{
                    new imgData("更多布局1", "more1", 1),
                    new imgData("更多布局2", "more2", 1)
                }
            });
            // The Design pane's tools, grouped as DesignTaskPane.execFunc dispatches them: each src is
            // the command name execFunc runs, and counts is the number of shapes its handler needs.
            viewModel.dataList.Add(new Data()
            {
                label = "对齐",
                images = new List<imgData>{
                    new imgData("左对齐", "layout_orderMergeFormat", 1),
                    new imgData("水平居中", "layout_orderMergeOutLine", 1),
                    new imgData("右对齐", "layout_orderMergeClipping", 1),
                    new imgData("顶端对齐", "layout_orderMergeMerge", 1),
                    new imgData("底端对齐", "layout_orderMergeMerge_Split", 1),
                    new imgData("垂直居中", "align_horizontalToCenterVertically", 1)
                }
            });
            viewModel.dataList.Add(new Data()
            {
                label = "大小",
                images = new List<imgData>{
                    new imgData("由小到大", "align_bigger", 1),
                    new imgData("由大到小", "align_smaller", 1)
                }
            });
            // No entry here passes a count, so each keeps counts 0 and opacity 1.
            viewModel.dataList.Add(new Data()
            {
                label = "窗格与窗口",
                images = new List<imgData>{
                    new imgData("图层导航", "layout_tree"),
                    new imgData("选择同类图形", "layout_selectShape"),
                    new imgData("颜色替换", "layout_colorReplace"),
                    new imgData("取色", "layout_colorPicker"),
                    new imgData("删除元素", "layout_deleteShapes")
                }
            });
            viewModel.dataList.Add(new Data()
            {
                label = "参考线",
                images = new List<imgData>{
                    new imgData("水平中线", "layout_drawLineHorizontal"),
                    new imgData("垂直中线", "layout_drawLineVertical"),
                    new imgData("水平三等分", "layout_verticalTrisection"),
                    new imgData("垂直三等分", "layout_popTrisection"),
                    new imgData("参考线预设", "line_form"),
                    new imgData("删除参考线", "layout_removeLines")
                }
            });
            viewModel.dataList.Add(new Data()
            {
                label = "旋转",
                images = new List<imgData>{
                    new imgData("水平翻转", "rotate_vertical", 1),
                    new imgData("垂直翻转", "rotate_horizontal", 1),
                    new imgData("向左旋转90°", "rotate_left", 1),
                    new imgData("向右旋转90°", "rotate_right", 1)
                }
            });
            viewModel.dataList.Add(new Data()
            {
                label = "导出",
                images = new List<imgData>{
                    new imgData("转为PNG图片", "layout_exportToPNG", 1),
                    new imgData("转为JPG图片", "layout_exportToJPG", 1),
                    new imgData("SVG转形状", "layout_parseSVG", 1)
                }
            });
            // Like the pane and guide-line groups, these use the two-argument form and stay fully
            // opaque.
            viewModel.dataList.Add(new Data()
            {
                label = "复制",
                images = new List<imgData>{
                    new imgData("矩阵复制", "copy_matrix"),
                    new imgData("环形复制", "copy_ring")
                }
            });

            // Assigned last, so the first binding pass already sees every category.
            this.DataContext = viewModel;
        }

        /// <summary>
        /// The casts require a Button sender whose DataContext is an imgData; any other type throws
        /// InvalidCastException, and a null DataContext fails on the hover assignment.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            var source = (imgData)((Button)sender).DataContext;
            // Setting hover raises PropertyChanged only when the value really changes; the grey
            // background is set on the button directly, not through a binding.
            source.hover = true;
            ((Button)sender).Background = System.Windows.Media.Brushes.LightGray;
        }

        /// <summary>
        /// Mirror of Button_MouseEnter: clears hover and sets a white background, whatever
        /// background the button had before the pointer entered.
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            var source = (imgData)((Button)sender).DataContext;
            source.hover = false;
            ((Button)sender).Background = System.Windows.Media.Brushes.White;
        }

        private void LayoutUserControls_Loaded(object sender, RoutedEventArgs e)
        {
            // FromVisual returns the window-level source that hosts this control; the as-cast
            // yields an HwndSource for a normal WPF window.
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            // RenderMode applies to the whole HwndSource, so every visual in that window renders
            // in software, not only this control.
            hwndSource.CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly; //禁用硬件加速
        }

        /// <summary>
        /// Carries the src string of the clicked entry, e.g. "copy_ring" for the 环形复制 thumbnail.
        /// </summary>
        public event Action<string> OnClick;

        /// <summary>
        /// Raises OnClick with the clicked thumbnail's name (its src).
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same cast rule as the hover handlers: the sender must be an Image whose DataContext
            // is an imgData.
            var source = (imgData)((Image)sender).DataContext;
            // The null-conditional call makes a click with no subscribers a no-op.
            OnClick?.Invoke(source.src);
        }

        /// <summary>
        /// Holds the category list reached through DataContext. dataList is a plain List, so items
        /// added to it raise no collection-change notification; only assigning a different list
        /// through the setter tells bindings to refresh.
        /// </summary>
        public class ViewModel : BaseViewModel
        {
            private List<Data> _dataList;
            public List<Data> dataList
            {
                get => _dataList;
                set
                {
                    // object.Equals on two lists compares references, so assigning the same
                    // instance again is ignored even if its contents changed.
                    if (object.Equals(_dataList, value)) return;
                    _dataList = value;
                    RaisePropertyChanged(nameof(dataList));
                }
            }
            public ViewModel()
            {
                // Starts empty, so the Add calls in the control's constructor never hit null.
                this._dataList = new List<Data> { };
            }
        }
        /// <summary>
        /// One thumbnail entry: src is the string passed to OnClick, tips a label, counts the
        /// number given at construction, and hover tracks the pointer. Every setter raises
        /// PropertyChanged through BaseViewModel, and only on a real change.
        /// </summary>
        public class imgData : BaseViewModel
        {
            public imgData(string tips,string src)
            {
                this.src = src;
                this.tips = tips;
                this.hover = false;
                // The two-argument form always yields counts 0 and opacity 1.
                this.counts = 0;
                this.opacity = 1;
            }
            public imgData(string tips, string src,int counts)
            {
                this.src = src;
                this.tips = tips;
                this.hover = false;
                this.counts = counts;
                // Opacity is derived from counts only here: counts 1 gives 0.5, and counts 0 or
                // any negative value gives 1. Setting counts later through its property leaves
                // opacity as it was.
                this.opacity = counts >0 ? 0.5 : 1;
            }
            private string _src;
            public string src
            {
                get => _src;
                set
                {
                    // Ordinal comparison, so strings that differ only in case or
                    // culture-equivalent forms still count as changes and raise PropertyChanged.
                    if (string.Equals(_src, value, StringComparison.Ordinal)) return;
                    _src = value;
                    RaisePropertyChanged(nameof(src));
                }
            }
            private string _tips;
            public string tips
            {
                get => _tips;
                set
                {
                    if (string.Equals(_tips, value, StringComparison.Ordinal)) return;
                    _tips = value;
                    RaisePropertyChanged(nameof(tips));
                }
            }

            private bool _hover;
            public bool hover
            {
                get => _hover;
                set
                {
                    if (_hover == value) return;
                    _hover = value;
                    RaisePropertyChanged(nameof(hover));
                }
            }
            private int _counts;
            public int counts
            {
                get => _counts;
                set
                {
                    if (_counts == value) return;
                    _counts = value;
                    RaisePropertyChanged(nameof(counts));
                }
            }
            private double _opacity;
            public double opacity
            {
                get => _opacity;
                set
                {
                    // Exact double comparison: any different value, however close, raises
                    // PropertyChanged.
                    if (_opacity == value) return;
                    _opacity = value;
                    RaisePropertyChanged(nameof(opacity));
                }
            }
        }
        /// <summary>
        /// One labelled category whose images list holds its entries in the order they were added.
        /// Like dataList, images is a plain List, so entries added after binding do not refresh
        /// views unless a new list is assigned.
        /// </summary>
        public class Data : BaseViewModel
        {
            private string _label;
            public string label
            {
                get => _label;
                set
                {
                    if (string.Equals(_label, value, StringComparison.Ordinal)) return;
                    _label = value;
                    RaisePropertyChanged(nameof(label));
                }
            }

            private List<imgData> _images;
            public List<imgData> images
            {
                get => _images;
                set
                {
                    // Reference comparison, as for dataList: reassigning the same list instance is
                    // ignored.
                    if (object.Equals(_images, value)) return;
                    _images = value;
                    RaisePropertyChanged(nameof(images));
                }
            }
        }
    }


}

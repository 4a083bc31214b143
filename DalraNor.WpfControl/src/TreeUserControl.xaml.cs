/*
 * Code-behind for a tree panel with show, hide, move-up and move-down buttons. Show and hide
 * clicks swap the pictures in showImage and hideImage, and hovering a move button tints it light
 * grey until the pointer leaves. The named elements are exposed through read-only properties, so
 * outside code can attach its own handlers or fill the tree.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// TreeUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class TreeUserControl : UserControl
    {
        public TreeUserControl()
        {
            this.InitializeComponent();
            // Handlers are attached after InitializeComponent, because the named element fields
            // are assigned only while the XAML loads.
            this.show.Click += Show_Click;
            this.hide.Click += Hide_Click;
            this.moveUp.MouseEnter += EnterChange;
            this.moveUp.MouseLeave += LeaveChange;
            this.moveDown.MouseEnter += EnterChange;
            this.moveDown.MouseLeave += LeaveChange;
        }
        /// <summary>
        /// Parses the hex colour into a new brush on every enter; the Button cast holds because the
        /// constructor wires this handler only to the two move buttons.
        /// </summary>
        private void EnterChange(object sender, MouseEventArgs e)
        {
            ((Button)sender).Background = (Brush)new BrushConverter().ConvertFrom("#e0e0e0");
        }
        private void LeaveChange(object sender, MouseEventArgs e)
        {
            ((Button)sender).Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        }
        /// <summary>
        /// Show_Click puts show.png in showImage and hide1.png in hideImage; Hide_Click loads the
        /// same two pack URIs into the opposite slots.
        /// </summary>
        private void Show_Click(object sender, RoutedEventArgs e)
        {
            showImage.Source = new BitmapImage(new Uri("/DalraNor.WpfControl;component/images/show.png", UriKind.Relative));
            hideImage.Source = new BitmapImage(new Uri("/DalraNor.WpfControl;component/images/hide1.png", UriKind.Relative));
        }
        private void Hide_Click(object sender, RoutedEventArgs e)
        {
            showImage.Source = new BitmapImage(new Uri("/DalraNor.WpfControl;component/images/hide1.png", UriKind.Relative));
            hideImage.Source = new BitmapImage(new Uri("/DalraNor.WpfControl;component/images/show.png", UriKind.Relative));
        }

        /// <summary>
        /// Each property returns the XAML-named element itself, so callers change the live control.
        /// </summary>
        public TreeView TreeView
        {
            get { return treeView; }
        }
        public Button ShowButton
        {
            get { return show; }
        }
        public Button HideButton
        {
            get { return hide; }
        }
        public Button MoveUp
        {
            get { return moveUp; }
        }
        public Button MoveDown
        {
            get { return moveDown; }
        }
    }
}

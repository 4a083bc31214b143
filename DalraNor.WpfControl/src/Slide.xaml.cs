/*
 * Code-behind for a user control whose constructor only loads the layout defined in its XAML.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// Slide.xaml 的交互逻辑
    /// </summary>
    public partial class Slide : UserControl
    {
        public Slide()
        {
            InitializeComponent();
        }
    }
}

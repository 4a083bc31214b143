/*
 * Window whose constructor only loads its XAML-defined components; it holds no further logic in
 * code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Imaging;
using System.Windows.Resources;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// PictureJigsawForm.xaml の相互作用ロジック
    /// </summary>
    public partial class PictureJigsawForm : Window
    {
        public PictureJigsawForm()
        {
            InitializeComponent();
        }
    }
}

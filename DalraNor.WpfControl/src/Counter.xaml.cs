/*
 * An integer counter over the textVal text box, with add and subtract buttons that step by one and
 * a getValue accessor that returns the raw text.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// Counter.xaml 的交互逻辑
    /// </summary>
    public partial class Counter : UserControl
    {
        public Counter()
        {
            InitializeComponent();
        }
        private void Button_clickAdd(object sender, RoutedEventArgs e)
        {
            textVal.Text = System.Convert.ToString(int.Parse(textVal.Text) + 1);
        }
        private void Button_clickSub(object sender, RoutedEventArgs e)
        {
            // Subtracting stops only when the text is exactly "0", and a message box is shown
            // instead.
            if (textVal.Text == "0")
            {
                MessageBox.Show("输入为最小值无法执行相关操作");
                return;
            }
            textVal.Text = System.Convert.ToString(int.Parse(textVal.Text) - 1);
        }

        public string getValue()
        {
            return textVal.Text;
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalraNor.WpfControl.Theme
{
    /// <summary>
    /// Picks a colour as "#rrggbb" and where it goes: OnChange gets the colour and the checks
    /// [0] line, [1] fill, [2] shadow.
    /// </summary>
    public partial class ColorPickerForm : Window
    {
        public event Action<string, bool[]> OnChange;

        public ColorPickerForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the trimmed text is not a colour the WPF converter accepts, so a caller never
        /// sees the exception.
        /// </summary>
        private Color? readColor()
        {
            try
            {
                return (Color)ColorConverter.ConvertFromString(hexText.Text.Trim());
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void hexText_TextChanged(object sender, TextChangedEventArgs e)
        {
            Color? color = readColor();
            // preview is checked because TextChanged can fire inside InitializeComponent before
            // the preview field is assigned.
            if (color != null && preview != null)
            {
                preview.Background = new SolidColorBrush(color.Value);
            }
        }

        private void apply_Click(object sender, RoutedEventArgs e)
        {
            Color? color = readColor();
            if (color == null)
            {
                MessageBox.Show("请输入颜色，例如 #ff0000");
                return;
            }
            // Alpha is dropped: "#80ff0000" is reported as "#ff0000".
            string hex = string.Format("#{0:x2}{1:x2}{2:x2}", color.Value.R, color.Value.G, color.Value.B);
            // Handlers read the array by position, so the order line, fill, shadow must stay
            // fixed.
            OnChange?.Invoke(hex, new[] { lineCheck.IsChecked == true, fillCheck.IsChecked == true, shadowCheck.IsChecked == true });
        }
    }
}

/*
 * A labelled counter made of a text box, a slider and two step buttons, whose limits are string
 * dependency properties. Minimum and Maximum are converted with Convert.ToInt32 on each check. The
 * buttons step by one within those limits and copy the result to CounterSlide. The text-changed
 * handler normalizes typed input and pulls it back when it is invalid or too large.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DalraNor.WpfControl
{
    public partial class CounterGroup : UserControl
    {
        private void Button_clickAdd(object sender, RoutedEventArgs e)
        {
            // The step is computed before the bound check. With text "100" and Maximum "100", val
            // is 101, so a message box is shown and both the text and the slider stay unchanged.
            int val = int.Parse(textVal.Text) + 1;

            if (val > System.Convert.ToInt32(this.Maximum))
            {
                MessageBox.Show("输入为最大值" + this.Maximum + "无法执行相关操作");
                return;
            }
            textVal.Text = System.Convert.ToString(val);
            // The slider is moved only after the range check passes, so it tracks the text's
            // accepted value.
            this.CounterSlide.Value = val;
        }
        private void Button_clickSub(object sender, RoutedEventArgs e)
        {
            int val = int.Parse(textVal.Text) - 1;
            if (val < System.Convert.ToInt32(this.Minimum))
            {
                MessageBox.Show("输入为最小值" + this.Minimum + "无法执行相关操作");
                return;
            }
            textVal.Text = System.Convert.ToString(int.Parse(textVal.Text) - 1);

            this.CounterSlide.Value = val;
        }

        public string getValue()
        {
            return textVal.Text;
        }


        #region Properties

        /// <summary>
        /// All four properties are strings and bind two-way by default. Their defaults are the
        /// label text, "0" for the value, "0" for Minimum and "100" for Maximum.
        /// </summary>
        public static readonly DependencyProperty CounterGroupLabelProperty =
            DependencyProperty.Register(
                "CounterGroupLabel",
                typeof(string),
                typeof(CounterGroup),
                new FrameworkPropertyMetadata(
                    "默认",
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        public static readonly DependencyProperty CounterGroupValueProperty =
            DependencyProperty.Register(
                "CounterGroupValue",
                typeof(string),
                typeof(CounterGroup),
                new FrameworkPropertyMetadata(
                    "0",
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                "Minimum",
                typeof(string),
                typeof(CounterGroup),
                new FrameworkPropertyMetadata(
                    "0",
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                "Maximum",
                typeof(string),
                typeof(CounterGroup),
                new FrameworkPropertyMetadata(
                    "100",
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string CounterGroupLabel
        {
            get { return (string)GetValue(CounterGroupLabelProperty); }
            set { SetValue(CounterGroupLabelProperty, value); }
        }

        public string CounterGroupValue
        {
            get { return (string)GetValue(CounterGroupValueProperty); }
            set { SetValue(CounterGroupValueProperty, value); }
        }
        public string Minimum
        {
            get { return (string)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        public string Maximum
        {
            get { return (string)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        #endregion

        private void textVal_ValChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text becomes "0". Setting Text raises this handler again, which then parses
            // "0".
            if (textVal.Text == "")
            {
                textVal.Text = "0";
                return;
            }

            try
            {
                // int.Parse throws on non-numeric or out-of-range text, such as "abc" or
                // "99999999999". The outer catch handles that case by showing a message and
                // resetting to Minimum.
                int val = (textVal.Text != null ? int.Parse(textVal.Text) : 0);

                try
                {
                    if ("" == textVal.Text || null == textVal.Text)
                    {
                    }
                    else
                    {
                        // Writing back the parsed value normalizes the text, so "007" becomes "7".
                        // This assignment re-enters the handler with the normalized text.
                        textVal.Text = val.ToString();
                        if (val > System.Convert.ToInt32(this.Maximum))
                        {
                            // Input over Maximum is cut to its first two characters, so "150" with
                            // Maximum "100" becomes "15". The caret is then moved to the end. If
                            // the text is shorter than three characters, Remove throws and the
                            // inner catch takes over.
                            textVal.Text = textVal.Text.Remove(2);
                            textVal.SelectionStart = textVal.Text.Length;
                        }
                    }
                }
                catch (System.Exception)
                {

                    // This catch also receives failures from converting Maximum. It clamps a
                    // positive value to Maximum and any other value to Minimum.
                    if (val > 0)
                    {
                        textVal.Text = this.Maximum;
                    }

                    else
                    {
                        textVal.Text = this.Minimum;
                    }
                }

            }
            catch (System.Exception)
            {
                MessageBox.Show("输入不合法，请输入数字");
                textVal.Text = this.Minimum;
            }

        }
        private void propeACC_MouseEnter(object sender, MouseEventArgs e)
        {
            // The four hover handlers cast the sender with `as` and use the result without a
            // check, so they must only be attached to Button elements.
            var btn = (sender as Button);
            btn.Background = Brushes.LightGray;
        }

        private void propeACC_MouseLeave(object sender, MouseEventArgs e)
        {
            var btn = (sender as Button);
            btn.Background = Brushes.White;
        }

        private void propeSUB_MouseEnter(object sender, MouseEventArgs e)
        {
            var btn = (sender as Button);
            btn.Background = Brushes.LightGray;
        }

        private void propeSUB_MouseLeave(object sender, MouseEventArgs e)
        {
            var btn = (sender as Button);
            btn.Background = Brushes.White;
        }


    }
}

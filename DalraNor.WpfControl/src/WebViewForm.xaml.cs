/*
 * Hosts a Miniblink browser in a window and exposes it through the webBrowser property. Holding
 * the left mouse button on the content area drags the window, and the button click handler closes
 * it.
 */
using System.Windows;
using System.Windows.Input;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// WebViewForm.xaml 的交互逻辑
    /// </summary>
    public partial class WebViewForm : Window
    {
        public Miniblink.WebBrowser webBrowser
        {
            get { return wpfBrowser.webBrowser; }
        }

        public WebViewForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Window.GetWindow returns the window that contains this element, which for a Window is
        /// the form itself.
        /// </summary>
        private Window Window
        {
            get { return Window.GetWindow(this); }
        }

        private void content_boxMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called only while the left button is still down when the event is
            // handled.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.Window.DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Window.Close();
        }

     
    }
}

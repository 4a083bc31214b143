/*
 * Hosts a main Miniblink browser and a preview browser inside a popup, with a ViewModel as data
 * context whose isOpenPopup and isVip flags carry the window's state. The togglePopup overloads
 * and the close button change the popup state only through isOpenPopup. The preview browser is
 * disposed when the popup unloads, and the download button raises OnDownload. The window can be
 * dragged and closed the same way as WebViewForm.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// WebViewTemplateForm.xaml 的交互逻辑
    /// </summary>
    public partial class WebViewTemplateForm : Window
    {

        public Miniblink.WebBrowser webBrowser
        {
            get { return wpfBrowser.webBrowser; }
        }
        public System.Windows.Controls.Primitives.Popup webPopup
        {
            get { return this.popup; }
        }

        public Miniblink.WebBrowser PreviewWebBrowser
        {
            get { return this.wpfBrowserPreview.webBrowser; }
        }

        public ViewModel viewModel { get; set; }

        public WebViewTemplateForm()
        {
            // The view model is created before InitializeComponent and becomes the DataContext
            // only after it.
            this.viewModel = new ViewModel();
            InitializeComponent();
            this.DataContext = viewModel;
            // Stops the preview browser from being disposed when it unloads. Disposal is left to
            // popupUnLoadedHandle instead, so closing the popup does not destroy it.
            this.wpfBrowserPreview.Unloaded -= wpfBrowserPreview.webBrowser.WebBrowser_Disposed;
        }
        public void togglePopup(bool isOpen)
        {
            this.viewModel.isOpenPopup = isOpen;
        }
        /// <summary>
        /// Flips the current state: if isOpenPopup is true, the result is togglePopup(false).
        /// </summary>
        public void togglePopup()
        {
            this.togglePopup(!(viewModel.isOpenPopup));
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.togglePopup(false);
        }

        private void popupUnLoadedHandle(object sender, RoutedEventArgs e)
        {
            // The IsDisposed check keeps a second unload from disposing the preview browser again.
            if (!wpfBrowserPreview.webBrowser.IsDisposed)
            {
                wpfBrowserPreview.webBrowser.Dispose();
            }
        }

        public event Action OnDownload;

        private void Download_btn_Click(object sender, RoutedEventArgs e)
        {
            this.OnDownload();
        }

        private Window Window
        {
            get { return Window.GetWindow(this); }
        }

        private void content_boxMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.Window.DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Window.Close();
        }

        public class ViewModel : BaseViewModel
        {
            /// <summary>
            /// Both setters raise PropertyChanged only when the value actually changes, so setting
            /// the popup to the state it is already in does nothing.
            /// </summary>
            public bool isOpenPopup { get => _isOpenPopup; set { if (_isOpenPopup == value) { return; } _isOpenPopup = value; RaisePropertyChanged(nameof(isOpenPopup)); } }
            private bool _isOpenPopup;
            public bool isVip { get => _isVip; set { if (_isVip == value) { return; } _isVip = value; RaisePropertyChanged(nameof(isVip)); } }
            private bool _isVip;
        }
    }
}

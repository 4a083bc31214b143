// Stand-in for the Miniblink WPF browser element (the renderer can't be had here).
// It holds the WinForms WebBrowser stand-in as `webBrowser`, disposes it on Unloaded, and renders nothing.
using System.Windows;

namespace Miniblink
{
    public class WpfBrowser : FrameworkElement
    {
        public WebBrowser webBrowser { get; } = new WebBrowser();

        public WpfBrowser()
        {
            Unloaded += webBrowser.WebBrowser_Disposed;
        }
    }
}

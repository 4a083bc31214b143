// Stand-in for the Miniblink browser control (a Chromium-based renderer that can't be had here).
// It holds only the members the project calls: it keeps the URL, HTML, storage/cookie settings,
// scripts and event listeners it is given, and renders nothing.
using System;
using System.Collections.Generic;

namespace Miniblink
{
    public class WebBrowser : System.Windows.Forms.Control
    {
        private string url;
        private string html;
        private string localStoragePath;
        private string cookieJarPath;
        private bool highDpiSupport;
        private readonly List<string> scripts = new List<string>();
        private readonly List<KeyValuePair<string, Action<string>>> safeScripts = new List<KeyValuePair<string, Action<string>>>();
        private readonly Dictionary<string, KeyValuePair<Action<string>, string>> listeners = new Dictionary<string, KeyValuePair<Action<string>, string>>();

        public void SetLocalStorageFullPath(string path)
        {
            localStoragePath = path;
        }

        /// <summary>The cookie jar is the file <paramref name="fileName"/> in the folder <paramref name="path"/>.</summary>
        public void SetCookieJarFullPath(string path, string fileName)
        {
            cookieJarPath = System.IO.Path.Combine(path, fileName);
        }

        public void EnableHighDPISupport()
        {
            highDpiSupport = true;
        }

        public void LoadUrl(string url)
        {
            this.url = url;
            html = null;
        }

        public void LoadHtml(string html)
        {
            this.html = html;
            url = null;
        }

        public void RunJs(string js)
        {
            scripts.Add(js);
        }

        /// <summary>Queues a script for the page; the callback would get its result once a page runs it.</summary>
        public void RunSafeJs(string js, Action<string> callback)
        {
            safeScripts.Add(new KeyValuePair<string, Action<string>>(js, callback));
        }

        /// <summary>Registers a handler for a page event; <paramref name="bridge"/> names the page's bridge function.</summary>
        public void addEventListener(string eventName, Action<string> handler, string bridge = null)
        {
            listeners[eventName] = new KeyValuePair<Action<string>, string>(handler, bridge);
        }

        /// <summary>Disposes the browser when its WPF host unloads (WpfBrowser wires it to Unloaded).</summary>
        public void WebBrowser_Disposed(object sender, EventArgs e)
        {
            if (!IsDisposed)
            {
                Dispose();
            }
        }
    }
}

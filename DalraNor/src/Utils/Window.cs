/*
 * Uses Win32 calls to make other windows owned by, or children of, the window behind
 * AddInInfo.app. Raw handles, WinForms forms, WPF windows and processes are registered through the
 * setOwner overloads. These set the owner at once when a handle exists and keep each object in a
 * static list. OnSlideShowEndEvent walks the form, WPF window and handle lists to restore
 * ownership and bring those windows forward. ActiveWindow separately reads the title of the
 * foreground window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Diagnostics;

namespace DalraNor.Utils
{
    public class WindowManager
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int AttachThreadInput(
               int CurrentForegroundThread, //当前活动窗口的线程  
               int MakeThisThreadForegrouond,//要绑定的线程    
               bool boolAttach );              // 是否绑定);

        //这个函数可以把一个指定的窗口设置为输入焦点  
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetFocus(
                int hwnd  //要设置为焦点的窗口句柄  
            );

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowThreadProcessId(
                int   hWnd,    //窗口句柄  
                int   lpdwProcessId   //进程标识  
            );

        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern int GetCurrentThreadId();//得到本线程ID  



        /// <summary>
        /// An index for SetWindowLong that replaces a top-level window's owner, not its parent.
        /// </summary>
        private static int GWL_HWNDPARENT = -8;
        private static int GWL_STYLE = -16;

        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        private static readonly IntPtr HWND_TOP = new IntPtr(-3);
        private static readonly IntPtr HWND_BOTTOM = new IntPtr(-4);

        /// <summary>
        /// Registries of owned windows. The membership checks keep each entry and its event
        /// handlers from being added twice.
        /// </summary>
        static List<IntPtr> handleList = new List<IntPtr>();
        static List<Form> formList = new List<Form>();
        static List<System.Windows.Window> windowList = new List<System.Windows.Window>();
        static List<Process> processList = new List<Process>();

        public static void setWindow(int value)
        {
            setWindow((IntPtr)value);
        }
        /// <summary>
        /// The owner becomes the active document window's HWND, not the application HWND that
        /// setParent uses.
        /// </summary>
        public static void setWindow(IntPtr hWnd)
        {
            WindowManager.SetWindowLong(hWnd, GWL_HWNDPARENT, AddInInfo.app.ActiveWindow.HWND);
        }

        public static void setParent(IntPtr hWnd)
        {
            IntPtr powerPoint = (IntPtr)AddInInfo.app.HWND;
            int style = GetWindowLong(hWnd, GWL_STYLE);
            // Clears the top bit (WS_POPUP) and sets WS_CHILD so that SetParent embeds the window
            // as a child. For example, a style of 0x80CF0000 becomes 0x00CF0000 and then
            // 0x40CF0000.
            style = (int)((style & 0x7FFFFFFFL) | 0x40000000L);
            SetWindowLong(hWnd, GWL_STYLE, style);
            SetParent(hWnd, powerPoint);
        }
        public static void setElectron(IntPtr hWnd)
        {
            setWindow(hWnd);
            setWindowPos(hWnd);
        }
        public static void setWindowPos(IntPtr hWnd)
        {
            // The flags are SWP_NOSIZE, SWP_NOMOVE and SWP_SHOWWINDOW, so position and size stay
            // put. Raising the window to topmost and then dropping it back to not-topmost brings
            // it to the top of the z-order without leaving it always on top.
            WindowManager.SetWindowPos(hWnd, HWND_TOPMOST,
               0, 0, 0, 0, 0x0001 | 0x0002 | 0x0040);
            WindowManager.SetWindowPos(hWnd, HWND_NOTOPMOST,
               0, 0, 0, 0, 0x0001 | 0x0002 | 0x0040);
        }

        public static void setOwner(int handle)
        {
            setOwner((IntPtr)handle);
        }
        public static void setOwner(IntPtr hWnd)
        {
            // Zero is ignored, which also covers an IPC payload that failed to parse.
            if (hWnd == IntPtr.Zero)
            {
                return;
            }
            // Only a newly seen handle is configured. Repeating the call for a known handle has no
            // effect until remove drops it.
            if (!handleList.Contains(hWnd))
            {
                handleList.Add(hWnd);
                setElectron(hWnd);
            }
        }
        /// <summary>
        /// Only stops tracking the handle, so OnSlideShowEndEvent skips it later. The owner already
        /// set on that window is left as it is.
        /// </summary>
        public static void remove(int handle)
        {
            IntPtr hWnd = (IntPtr)handle;
            if (hWnd == IntPtr.Zero)
            {
                return;
            }
            if (handleList.Contains(hWnd))
            {
                handleList.Remove(hWnd);
            }

        }
        public static void setOwner(System.Windows.Window window)
        {
            Action action = () =>
            {
                WindowManager.setWindow(new WindowInteropHelper(window).Handle);
            };
            // Before Loaded, the interop handle is still zero, so an unloaded window gets its
            // owner from the Loaded handler instead.
            if (window.IsLoaded)
            {
                action();
            }
            if (!windowList.Contains(window))
            {
                windowList.Add(window);
                window.Loaded += (object sender, RoutedEventArgs e) =>
                {
                    action();
                };
                // Closed unregisters the window so the list holds only windows that are still
                // open.
                window.Closed += (object sender, EventArgs e) =>
                {
                    windowList.Remove(window);
                };
            }
        }
        public static void setOwner(Process process)
        {
            // The process's main window is what gets the owner, not its kernel process handle.
            Action action = () =>
            {
                WindowManager.setWindow(process.MainWindowHandle);
            };
            // While the main window handle is still zero, the process is only recorded in
            // processList.
            if (process.MainWindowHandle != IntPtr.Zero)
            {
                action();
            }
            if (!processList.Contains(process))
            {
                processList.Add(process);

                process.Exited += (object sender, EventArgs e) =>
                {
                    processList.Remove(process);
                };
            }
        }
        public static void setOwner(Form form)
        {
            Action action = () =>
            {
                WindowManager.setWindow(form.Handle);
            };
            // Reading form.Handle creates the native handle if needed, so the owner is applied at
            // once and again when Load fires.
            action();
            if (!formList.Contains(form))
            {
                formList.Add(form);
                form.Load += (object sender, EventArgs e) =>
                {
                    action();
                };
                form.Disposed += (object sender, EventArgs e) =>
                {
                    formList.Remove(form);
                };
            }
        }
        /// <summary>
        /// Re-applies the owner to every tracked form and WPF window and activates each one, then
        /// re-owns and raises every tracked raw handle. processList is not visited.
        /// </summary>
        private static void OnSlideShowEndEvent(Microsoft.Office.Interop.PowerPoint.Presentation Pres, Microsoft.Office.Interop.PowerPoint.DocumentWindow Wn)
        {

            foreach (Form form in WindowManager.formList)
            {
                WindowManager.setWindow(form.Handle);
                form.Activate();
            }
            foreach (System.Windows.Window window in WindowManager.windowList)
            {
                WindowManager.setWindow(new WindowInteropHelper(window).Handle);
                window.Activate();
            }
            foreach (IntPtr hWnd in WindowManager.handleList)
            {
                WindowManager.setElectron(hWnd);
            }
        }
    }
    public static class ActiveWindow
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int GetWindowTextLength(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder text, int count);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int SetWindowPos(IntPtr hWnd, Int32 hWndInsertAfter, Int32 x, Int32 y, Int32 Width, Int32 Height, Int32 flags);

        [System.Runtime.InteropServices.DllImport("user32", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        public static string GetActiveWindowTitle()
        {
            IntPtr hWnd = GetForegroundWindow();
            // The buffer holds the text length plus one for the terminating null that
            // GetWindowText writes. Null is returned when no characters are copied, as for an
            // untitled window.
            System.Text.StringBuilder title = new System.Text.StringBuilder(GetWindowTextLength(hWnd) + 1);
            if (GetWindowText(hWnd, title, title.Capacity) > 0)
            {
                return title.ToString();
            }
            return null;
        }

    }
}

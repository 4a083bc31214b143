/*
 * Static utilities that check whether text is numeric, retry an action on IOException, and launch,
 * find or kill processes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DalraNor.Common
{
    public static class Helper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNumeric(string value)
        {
            // Succeeds if either parse succeeds, e.g. "42" via int or "3.5" via double; null or
            // empty text gives false.
            return int.TryParse(value, out _) ||
                   double.TryParse(value, out _);
        }

        /// <summary>
        /// With NumberOfRetries below 1 the loop never runs and callBack is not invoked at all.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void waitAccess(Action callBack, int DelayOnRetry = 1000, int NumberOfRetries = 3)
        {
            // Each IOException but the last costs one sleep of DelayOnRetry milliseconds; the last
            // one and other exceptions leave the loop and reach the caller.
            for (int i = 1; i <= NumberOfRetries; ++i)
            {
                try
                {
                    callBack.Invoke();
                    // Without this break a successful callBack would be run again on each
                    // remaining pass.
                    break; // When done we can break loop
                }
                catch (IOException) when (i < NumberOfRetries)
                {
                    Thread.Sleep(DelayOnRetry);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenUrl(string url)
        {
            Process.Start(url);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void killProcess(string pName)
        {
            foreach (Process proc in Process.GetProcesses())
            {
                // Names are compared lowercased, so matching ignores case, and every matching
                // process is killed, not only the first.
                if (proc.ProcessName.ToLower() == pName.ToLower())
                {
                    proc.Kill();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Process[] FindProcess(string pName)
        {
            // Returns an empty array when no process has that name.
            return Process.GetProcessesByName(pName);
        }
    }
}

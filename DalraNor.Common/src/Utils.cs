using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;

namespace DalraNor.Common
{
    public static class Utils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNumeric(string value)
        {
            // The double fallback accepts values that int rejects, such as "1.5", "1e3" or very
            // large numbers, parsed with the current culture.
            return int.TryParse(value, out _) || double.TryParse(value, out _);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void waitAccess(Action callBack, int DelayOnRetry = 1000, int NumberOfRetries = 3)
        {
            // The filter i < NumberOfRetries lets an IOException on the last attempt reach the
            // caller, with no sleep after it. Other exception types propagate at once.
            for (int i = 1; i <= NumberOfRetries; ++i)
            {
                try
                {
                    callBack.Invoke();
                    break; // When done we can break loop
                }
                catch (IOException) when (i < NumberOfRetries)
                {
                    // You may check error code to filter some exceptions, not every error
                    // can be recovered.
                    Thread.Sleep(DelayOnRetry);
                    continue;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenUrl(string url)
        {
            // Relies on the shell opening the URL in the default browser.
            Process.Start(url);
        }
    }
}

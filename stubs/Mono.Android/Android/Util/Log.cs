// Stand-in for Android.Util.Log: writes logcat-style lines to standard error (and to Phone.Logcat).
using System;
using Android.StandIn;

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write('D', tag, msg);
        public static int Info(string tag, string msg) => Write('I', tag, msg);

        internal static int Write(char level, string tag, string msg)
        {
            var line = $"{DateTime.Now:MM-dd HH:mm:ss.fff} {Environment.ProcessId,5} {Environment.CurrentManagedThreadId,5} {level} {tag}: {msg}";
            lock (Phone.Logcat) Phone.Logcat.Add(line);
            Console.Error.WriteLine(line);
            // Returns the whole line's character count, unlike Android's count of bytes written.
            return line.Length;
        }
    }
}

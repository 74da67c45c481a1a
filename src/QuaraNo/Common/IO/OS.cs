/*
 * Detects the operating system through RuntimeInformation.IsOSPlatform and exposes the result as
 * one enum value.
 */
using System.Runtime.InteropServices;

namespace QuaraNo.Common.IO
{
    /// <summary>
    /// The operating system the application runs on.
    /// </summary>
    public static class OS
    {
        public enum RunningOS
        {
            Unknown,
            Windows,
            Linux,
            OSX,
            FreeBSD
        }

        /// <summary>
        /// Computed once when the type is initialized and never changed afterwards.
        /// </summary>
        public static RunningOS Current { get; } = Detect();

        private static RunningOS Detect()
        {
            // Checked in this order and the first match wins; a platform none of these report
            // gives Unknown.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RunningOS.Windows;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RunningOS.OSX;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) return RunningOS.Linux;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.FreeBSD)) return RunningOS.FreeBSD;
            return RunningOS.Unknown;
        }
    }
}

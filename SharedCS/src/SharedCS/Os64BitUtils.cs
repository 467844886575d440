/*
 * Reports whether the operating system is 64-bit, even when the process is 32-bit.
 */
using System;

namespace SharedCS
{
    public static class Os64BitUtils
    {
        public static bool IsOS64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}

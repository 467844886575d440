using System.Globalization;

namespace SharedCS
{
    public static class NumUtils
    {
        private static readonly string[] Units = { "KB", "MB", "GB", "TB", "PB", "EB" };

        /// <summary>
        /// Formats a byte count given as text with three significant digits, e.g. "532 bytes",
        /// "1.30 KB", "12.5 MB", "250 GB".
        /// </summary>
        public static string FormatByteSize(string bytes)
        {
            ulong size = ulong.Parse(bytes, CultureInfo.InvariantCulture);
            if (size < 1024)
            {
                return size + " bytes";
            }
            double value = size;
            int unit = -1;
            while (value >= 1000 && unit < Units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            string format = value >= 100 ? "F0" : value >= 10 ? "F1" : "F2";
            return value.ToString(format, CultureInfo.CurrentCulture) + " " + Units[unit];
        }
    }
}

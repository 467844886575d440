/*
 * Reads the replace-originals flag from a per-version machine registry key, falling back to false
 * when it is missing, unreadable or unconvertible.
 */
using System;
using Microsoft.Win32;

namespace VideoShared
{
    public class RegistrySettings : VideoShared.IRegistrySettings
    {
        private const string _replaceOriginalsName = "Replace original files";
        /// <summary>
        /// The constructor's version fills {0}, so version 3 reads the v3 subkey.
        /// </summary>
        private const string _settingsRegistryKey = "HKEY_LOCAL_MACHINE\\Software\\Valmeria\\NXPowerLite Video\\v{0}";

        int _version;

        public RegistrySettings(int version)
        {
            _version = version;
        }

        public bool ReplaceOriginals
        {
            get
            {
                bool ro = false;
                try
                {
                    var keyName = String.Format(_settingsRegistryKey, _version);
                    // GetValue returns the false default when the key exists but the value does
                    // not, and null when the key itself is absent.
                    var o = Registry.GetValue(keyName, _replaceOriginalsName, false);
                    if (o != null)
                    {
                        // A DWORD 1 or the string "True" gives true, but the string "1" makes
                        // Convert.ToBoolean throw, which the catch turns into false.
                        ro = Convert.ToBoolean(o);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return ro;
            }
        }
    }
}

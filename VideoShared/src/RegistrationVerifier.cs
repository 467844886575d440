/*
 * Exposes registration-key checks from the native NXRegistration.dll through the verifier
 * interface. Key strings are marshalled as UTF-16, and the version, code, validity, expiry and
 * expiry-date methods pass their key straight to the matching native export and return its result
 * unchanged.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace VideoShared
{
    public class RegistrationVerifier : SharedCS.Registration.IRegistrationVerifier
    {
        /// <summary>
        /// CharSet.Unicode passes the key to native code as a UTF-16 string.
        /// </summary>
        [DllImport("NXRegistration.dll", CharSet = CharSet.Unicode)]
        private static extern int ProductVersionForKey(string key);

        [DllImport("NXRegistration.dll", CharSet = CharSet.Unicode)]
        private static extern int ProductCodeForKey(string key);

        /// <summary>
        /// I1 marshals the native return as a one-byte value; without it the default four-byte
        /// Win32 BOOL would be assumed.
        /// </summary>
        [DllImport("NXRegistration.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool IsValid(string key);

        [DllImport("NXRegistration.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool IsExpired(string key);

        /// <summary>
        /// The marshaller copies the returned wide string into a managed string and frees the
        /// native buffer with CoTaskMemFree, so the native side must allocate it with
        /// CoTaskMemAlloc.
        /// </summary>
        [DllImport("NXRegistration.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        private static extern string ExpiryDate(string key);

        [DllImport("NXRegistration.dll", CharSet = CharSet.Unicode)]
        private static extern int GetBuyNowUrl(int pc, string key, int verMajor, StringBuilder outUrl, int bufferLength);

        [DllImport("NXRegistration.dll", CharSet = CharSet.Unicode)]
        private static extern int GetMoreInfoUrl(int pc, string key, int verMajor, StringBuilder outUrl, int bufferLength);

        public int ProductVersionForKeyDelegate(string key)
        {
            return ProductVersionForKey(key);
        }

        public int ProductCodeForKeyDelegate(string key)
        {
            return ProductCodeForKey(key);
        }

        public bool IsValidDelegate(string key)
        {
            return IsValid(key);
        }

        public bool IsExpiredDelegate(string key)
        {
            return IsExpired(key);
        }

        public string ExpiryDateDelegate(string key)
        {
            return ExpiryDate(key);
        }

        public string GetBuyNowUrlDelegate(string key, int verMajor)
        {
            return "";
        }

        public string GetMoreInfoUrlDelegate(string key, int verMajor)
        {
            return "";
        }
    }
}

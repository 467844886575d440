/*
 * Stores the name and key as two string values under a registry key built from LicenceRegistryKey
 * and the product version.
 */
using Microsoft.Win32;

namespace SharedCS.Registration
{
    /// <summary>
    /// Keeps the registration as two values under the product's licence registry key.
    /// </summary>
    public class RegistrationPersistence : IRegistrationPersistence
    {
        private const string _nameValue = "Name";
        private const string _keyValue = "Key";
        private readonly IProductRegistrationInformationProvider _productInformation;

        public RegistrationPersistence(IProductRegistrationInformationProvider productInformation)
        {
            _productInformation = productInformation;
        }

        /// <summary>
        /// Rebuilt on each use; for example, a format ending in {0} with version 5 ends in 5.
        /// </summary>
        private string RegistryKey => string.Format(_productInformation.LicenceRegistryKey, _productInformation.ValidProductVersion);

        public void Read(out string name, out string key)
        {
            string registryKey = RegistryKey;
            // A missing key, a missing value or a value that is not a string reads as null.
            name = Registry.GetValue(registryKey, _nameValue, null) as string;
            key = Registry.GetValue(registryKey, _keyValue, null) as string;
        }

        public void Write(string name, string key)
        {
            string registryKey = RegistryKey;
            // The two values are written one after the other, not together.
            Registry.SetValue(registryKey, _nameValue, name);
            Registry.SetValue(registryKey, _keyValue, key);
        }
    }
}

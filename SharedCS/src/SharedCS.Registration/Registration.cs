/*
 * Judges and keeps the product's registration. Register passes the key through Judge and writes
 * only an accepted one. GetAboutDetails reads the store once, or on every call with reread, then
 * judges the cached key again. Both methods share the cached name, key and _storeRead, so a call
 * without reread after a successful Register uses the new values.
 */
using System;
using SharedCS.RegistrationEntry;
using SharedCS.RegistrationEntry.Model;

namespace SharedCS.Registration
{
    /// <summary>
    /// The product's registration: the stored name and key, judged by the licence library.
    /// </summary>
    public class Registration : IRegistration, IRegisterProduct
    {
        private readonly IProductRegistrationInformationProvider _productInformation;
        private readonly IRegistrationVerifier _verifier;
        private readonly IRegistrationPersistence _persistence;
        /// <summary>
        /// Stays false until a read or an accepted Register succeeds; while false, GetAboutDetails
        /// reads the store even without reread.
        /// </summary>
        private bool _storeRead;
        private string _name;
        private string _key;

        public Registration(IProductRegistrationInformationProvider productInformation, IRegistrationVerifier verifier, IRegistrationPersistence persistence)
        {
            _productInformation = productInformation;
            _verifier = verifier;
            _persistence = persistence;
        }

        /// <summary>
        /// Reads the store afresh.
        /// </summary>
        public void GetAboutDetails(ref AboutDetails aboutDetails)
        {
            GetAboutDetails(ref aboutDetails, true);
        }

        public void GetAboutDetails(ref AboutDetails aboutDetails, bool reread)
        {
            // A new object on every call, so nothing from the caller's earlier details survives;
            // after a read error only RegistrationStatus is set.
            aboutDetails = new AboutDetails();
            if (reread || !_storeRead)
            {
                try
                {
                    _persistence.Read(out string name, out string key);
                    _name = name;
                    _key = key;
                    _storeRead = true;
                }
                catch (Exception e)
                {
                    // A failed read leaves the cache and _storeRead unchanged.
                    NXLogger.LogError("Registration could not be read: " + e.Message);
                    aboutDetails.RegistrationStatus = RegStatus.ReadError;
                    return;
                }
            }
            aboutDetails.Name = _name;
            // A null or empty key means nothing is stored, so the verifier is not asked.
            aboutDetails.RegistrationStatus = string.IsNullOrEmpty(_key) ? RegStatus.None : Judge(_key);
            aboutDetails.IsExpired = aboutDetails.RegistrationStatus == RegStatus.Expired;
            // An expired key still counts as registered, so its expiry date is filled in.
            aboutDetails.IsRegistered = aboutDetails.IsExpired || aboutDetails.RegistrationStatus == RegStatus.Registered;
            if (aboutDetails.IsRegistered)
            {
                aboutDetails.ExpiryDate = _verifier.ExpiryDateDelegate(_key);
            }
        }

        public RegStatus Register(string name, string key)
        {
            RegStatus status = Judge(key);
            if (status == RegStatus.Registered)
            {
                _persistence.Write(name, key);
                _name = name;
                _key = key;
                _storeRead = true;
            }
            return status;
        }

        private RegStatus Judge(string key)
        {
            // Stops at the first failing check: validity, then the version, then the product code.
            // For example, a valid key of version 3 with ValidProductVersion 4 is Invalid. Only a
            // key that passes all three is asked about expiry.
            if (!_verifier.IsValidDelegate(key)
                || _verifier.ProductVersionForKeyDelegate(key) != _productInformation.ValidProductVersion
                || !_productInformation.IsValidProductCode((ProductCode)_verifier.ProductCodeForKeyDelegate(key)))
            {
                return RegStatus.Invalid;
            }
            return _verifier.IsExpiredDelegate(key) ? RegStatus.Expired : RegStatus.Registered;
        }
    }
}

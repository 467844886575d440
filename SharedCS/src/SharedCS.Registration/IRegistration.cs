using SharedCS.RegistrationEntry;

namespace SharedCS.Registration
{
    /// <summary>
    /// The licence library's verdicts on a key.
    /// </summary>
    public interface IRegistrationVerifier
    {
        int ProductVersionForKeyDelegate(string key);
        int ProductCodeForKeyDelegate(string key);
        bool IsValidDelegate(string key);
        bool IsExpiredDelegate(string key);
        string ExpiryDateDelegate(string key);
    }

    /// <summary>
    /// What the product accepts: its version, its editions, and where its licence is kept.
    /// </summary>
    public interface IProductRegistrationInformationProvider
    {
        int ValidProductVersion { get; }
        bool IsValidProductCode(ProductCode pc);

        /// <summary>
        /// A full registry key name; {0} takes ValidProductVersion.
        /// </summary>
        string LicenceRegistryKey { get; }
    }

    public interface IRegistration
    {
        /// <summary>
        /// Judges the key; an accepted one (Registered) is stored with the name. Returns the verdict:
        /// Registered, Expired or Invalid.
        /// </summary>
        RegStatus Register(string name, string key);
    }

    /// <summary>
    /// Keeps the registered name and key.
    /// </summary>
    public interface IRegistrationPersistence
    {
        /// <summary>
        /// Gives null for what is not stored; throws when the store can't be read.
        /// </summary>
        void Read(out string name, out string key);
        void Write(string name, string key);
    }
}

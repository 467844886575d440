/*
 * Tells the registration layer this product's version, its accepted product codes and its licence
 * registry key; the version comes from a custom attribute on the executing assembly.
 */
using System.Reflection;

namespace VideoShared
{
    public class ProductRegistrationInformationProvider : SharedCS.Registration.IProductRegistrationInformationProvider
    {
        public int ValidProductVersion {
            get {
                var thisAssembly = Assembly.GetExecutingAssembly();
                var valueNameAttributes =
                    thisAssembly.GetCustomAttributes(typeof(AssemblyLANLATROInternalVersionAttribute), false);
                // Throws if the assembly carries no such attribute, and int.Parse throws if the
                // attribute's Value is not an integer.
                var versionAttribute = valueNameAttributes[0];
                return int.Parse(((AssemblyLANLATROInternalVersionAttribute) versionAttribute).Value);
            }
        }

        /// <summary>
        /// Only the two product codes named here are accepted.
        /// </summary>
        public bool IsValidProductCode(SharedCS.RegistrationEntry.ProductCode pc)
        {
            return pc == SharedCS.RegistrationEntry.ProductCode.VideoPro ||
                   pc == SharedCS.RegistrationEntry.ProductCode.VideoFull;
        }

        /// <summary>
        /// The {0} slot takes a version number.
        /// </summary>
        public string LicenceRegistryKey => "HKEY_LOCAL_MACHINE\\Software\\Valmeria\\NXPowerLite Video\\v{0}";
    }
}

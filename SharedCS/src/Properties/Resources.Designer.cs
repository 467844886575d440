using System.Drawing;
using System.Globalization;
using System.Resources;

namespace SharedCS.Properties
{
    /// <summary>
    /// The shared library's texts and images (Resources.resx), public for the products' own code.
    /// </summary>
    public static class Resources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("SharedCS.Properties.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static Bitmap Warning => (Bitmap)ResourceManager.GetObject("Warning", Culture);
        public static Bitmap alert => (Bitmap)ResourceManager.GetObject("alert", Culture);
        public static string FileTypesMP4 => ResourceManager.GetString("FileTypesMP4", Culture);
        public static string FileTypesMOV => ResourceManager.GetString("FileTypesMOV", Culture);
        public static string AboutTitle => ResourceManager.GetString("AboutTitle", Culture);
        public static string AboutVersion => ResourceManager.GetString("AboutVersion", Culture);
        public static string AboutNotRegistered => ResourceManager.GetString("AboutNotRegistered", Culture);
        public static string AboutRegisteredTo => ResourceManager.GetString("AboutRegisteredTo", Culture);
        public static string AboutExpired => ResourceManager.GetString("AboutExpired", Culture);
        public static string AboutEnterCode => ResourceManager.GetString("AboutEnterCode", Culture);
        public static string AboutEnterNewKey => ResourceManager.GetString("AboutEnterNewKey", Culture);
        public static string AboutShowLicence => ResourceManager.GetString("AboutShowLicence", Culture);
        public static string RegistrationNameMissing => ResourceManager.GetString("RegistrationNameMissing", Culture);
        public static string RegistrationCodeMissing => ResourceManager.GetString("RegistrationCodeMissing", Culture);
        public static string RegistrationCodeInvalid => ResourceManager.GetString("RegistrationCodeInvalid", Culture);
        public static string RegistrationCodeExpired => ResourceManager.GetString("RegistrationCodeExpired", Culture);
    }
}

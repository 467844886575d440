/*
 * Gives the licence dialog the RTF agreement file name, a Japanese file for language ID "ja" and
 * the default file for any other ID, and a title taken from resources.
 */
using SharedCS.LicenceDialog;

using Video.Properties;


namespace Video
{
    internal class VideoLicenceProvider : LicenceProviderBase
    {
        protected override string LicenceForLanguage(string langId)
        {
            string retVal = "OBSARIAVideo Licence Agreement.rtf";

            if ("ja" == langId)
            {
                retVal = "OBSARIAVideo Licence Agreement_ja.rtf";
            }

            return (retVal);
        }

        public override string DialogTitle {

            get { return (Resources.VideoLicenceDialogTitle); }
        }
    }
}

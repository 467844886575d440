/*
 * Defines read-only texts, bitmaps, an icon and a colour that shared dialogs get from the product
 * through one accessor. Every member is a getter, so each implementation decides whether a value
 * is fixed or looked up on each read.
 */
namespace SharedCS
{
    /// <summary>
    /// The texts, images and colours that the shared dialogs and presenters take from the product.
    /// </summary>
    public interface IResourceAccessor
    {
        string AddFolderWindowTitle { get; }
        string LocationAlreadyAddedWarning { get; }
        string LocationAlreadyAddedWarningString { get; }
        string NotFileSystemDirWarning { get; }
        string NotFileSystemDirWarningString { get; }
        string ReparsePointSelectedWarning { get; }
        /// <summary>
        /// A Bitmap given to CustomTaskDialogConfig.icon is drawn zoomed into a 32-by-32 box, so a
        /// larger image is scaled down.
        /// </summary>
        System.Drawing.Bitmap AlertImage { get; }
        string MsgBoxTitleStopped { get; }
        string MsgBoxTitleSinglePassStopped { get; }
        string MsgBoxReportReadyHeader { get; }
        /// <summary>
        /// Strings given to CustomTaskDialogConfig.button1String or button2String go on 100-by-25
        /// buttons, so long texts need to stay short to fit.
        /// </summary>
        string MsgBoxButtonViewReport { get; }
        string MsgBoxButtonClose { get; }
        string MsgBoxButtonCancel { get; }
        string MsgBoxButtonFinish { get; }
        string MsgBoxButtonPause { get; }
        string MsgBoxFinishingHeading { get; }
        string MsgBoxFinishingText { get; }
        /// <summary>
        /// CustomTaskDialog wraps header and content strings to about 360 pixels, so longer texts
        /// make the dialog taller, not wider.
        /// </summary>
        string MsgBoxHeading { get; }
        string MsgBoxText { get; }
        string MsgBoxTitle { get; }
        System.Drawing.Bitmap InformationImage { get; }
        System.Drawing.Bitmap IndeterminateImage { get; }
        string EditFolderWindowTitle { get; }
        string LocationSameLevelAsSubFolderRulesWarning { get; }
        string LocationHasExcludeRulesWarning { get; }
        string FatalErrorMessagePrefix { get; }
        string FatalErrorMessageSuffix { get; }
        string NonFatalErrorMessagePrefix { get; }
        string NonFatalErrorMessageSuffix { get; }
        string ScanningUnexpectedErrorMessage { get; }
        string UnhandledExceptionWindowTitle { get; }
        string FailedToDeleteReport { get; }
        string NoEventSource { get; }
        string LocationsNotAccessibleTitle { get; }
        string LocationsNotAccessibleHeader { get; }
        string LocationsNotAccessibleContent { get; }
        /// <summary>
        /// NXForm's constructor sets the form icon from this value only when it is not null; a null
        /// value keeps the default form icon.
        /// </summary>
        System.Drawing.Icon ApplicationIcon { get; }
        string ErrorDlgContinueButtonText { get; }
        string ErrorDlgOkButtonText { get; }
        string ReportsDlgOutOfDateWarning { get; }
        string InformationTitleText { get; }
        string RegisterDlgMeteredTitleText { get; }
        string RegisterDlgNonMeteredTitleText { get; }
        string RegisterDlgMeteredTopText { get; }
        string RegisterDlgNonMeteredTopText { get; }
        string RegisterDlgSubscriptionTopText { get; }
        string RegisterDlgSubscriptionTitleText { get; }
        string LicenceDialogClose { get; }
        string LicenceDialogExit { get; }
        string LicenceDialogContinue { get; }
        /// <summary>
        /// This is a Color, not text, so an implementation provides a colour value here rather than
        /// a localised string.
        /// </summary>
        System.Drawing.Color WarningTextColour { get; }
        string RegistrationHelpLinkText { get; }
        string AddNewSubscriptionKeyHelpLinkText { get; }
    }
}

using DevExpress.XtraTreeList.Nodes;
using SharedCS.FileTypes.FileTypesViewEventTypes;

namespace SharedCS.FileTypes.View
{
    /// <summary>
    /// The file-types preferences: a tree of categories with their extensions to check, and the
    /// read-only choice.
    /// </summary>
    public interface IDetailedFileTypes
    {
        event FileTypesEventNotification CheckboxClicked;
        event ButtonHandler OKButtonHandler;
        event FileTypesDialogCancelledHandler FileTypesDialogCancelled;
        event FileTypesDlgProfileNameChangedHandler FileTypesDlgProfileNameChanged;
        event FileTypesImageOlderThanChangedHandler ImgOptOlderThanCheckChanged;
        event FileTypesImageOlderThanChangedHandler ImgOptOlderThanChanged;
        event FileTypesImageOlderThanChangedHandler ImgOptNewerThanChanged;
        event FileTypesLimitFilesByDateChangedHandler LimitFilesByDateChanged;

        string ProfileName { get; set; }
        bool OkEnabled { set; }
        bool ExcludeReadOnlyFiles { get; set; }
        bool ExcludeFilesModified { get; set; }
        bool IncludeFilesModified { get; set; }
        bool LimitFilesByDate { get; set; }
        bool ExcludeFilesInZip { get; set; }
        int ImgOptOlderThan { get; set; }
        int ImgOptNewerThan { get; set; }
        bool ImgOptOlderThanEnabled { set; }
        bool ImgOptNewerThanEnabled { set; }
        int SpinImageIncludeDaysMin { set; }
        int SpinImageIncludeDaysMax { set; }
        int SpinImageExcludeDaysMin { set; }
        int SpinImageExcludeDaysMax { set; }
        bool SpinImageExcludeDaysEnabled { set; }
        bool RadioIncludeFilesEnabled { set; }
        bool RadioExcludeFilesEnabled { set; }
        bool LabelIncludeDaysEnabled { set; }
        bool LabelExcludeDaysEnabled { set; }

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        void ShowFileTypesDlg(string profileName);
        void SetControlsInitialEnableStates(bool isDefaultProfileSelected);
        void DisplayWarning(string warning);

        /// <summary>
        /// Appends a top-level node; tiedData becomes its Tag.
        /// </summary>
        TreeListNode CreateCategory(string categoryName, object tiedData);
        void AddExtension(TreeListNode parent, string name, object tiedData);
    }
}

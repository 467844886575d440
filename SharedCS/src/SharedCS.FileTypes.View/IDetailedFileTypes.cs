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

        bool OkEnabled { set; }
        bool ExcludeReadOnlyFiles { get; set; }

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        void ShowFileTypesDlg(string profileName);

        /// <summary>
        /// Appends a top-level node; tiedData becomes its Tag.
        /// </summary>
        TreeListNode CreateCategory(string categoryName, object tiedData);
        void AddExtension(TreeListNode parent, string name, object tiedData);
    }
}

namespace SharedCS.FileTypes.FileTypesViewEventTypes
{
    /// <summary>
    /// The user checked or unchecked a node of the file-types tree.
    /// </summary>
    public delegate void FileTypesEventNotification(ExtensionType ext, bool isChecked);
    public delegate void ButtonHandler();
    public delegate void FileTypesDialogCancelledHandler();
    public delegate void FileTypesDlgProfileNameChangedHandler();
    public delegate void FileTypesImageOlderThanChangedHandler();
    public delegate void FileTypesLimitFilesByDateChangedHandler();
}

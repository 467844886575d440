namespace SharedCS.RegistrationEntry.View
{
    /// <summary>
    /// The registration dialog: a name and a code, a warning line, and a help link.
    /// </summary>
    public interface IEnterRegistration
    {
        void ShowEnterRegistrationView();
        void CloseDialog();
        void UpdateWarning(string msg, string url);
    }
}

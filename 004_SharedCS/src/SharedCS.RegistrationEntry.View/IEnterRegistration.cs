namespace SharedCS.RegistrationEntry.View
{
    /// <summary>
    /// The registration dialog: a name and a code, a warning line, and a help link.
    /// </summary>
    public interface IEnterRegistration
    {
        void ShowEnterRegistrationView();
        void CloseDialog();
        void EnterWaitState(string msg);
        void LeaveWaitState();
        void UpdateWarning(string msg, string url);
        void SetTitleText(string text);
        void SetTopText(string text);
        void SetHyperlinkVisibility(bool isVisible);
        void SetHyperlinkText(string text);
    }
}

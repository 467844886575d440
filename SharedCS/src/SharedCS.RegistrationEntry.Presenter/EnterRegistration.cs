using SharedCS.Registration;
using SharedCS.RegistrationEntry.View;

namespace SharedCS.RegistrationEntry.Presenter
{
    /// <summary>
    /// Shows the registration dialog and stores a code that the licence library accepts.
    /// </summary>
    public class EnterRegistration
    {
        public delegate void DoRegistrationCompleteHandler();
        public event DoRegistrationCompleteHandler DoRegistrationComplete;

        private readonly IEnterRegistration _view;
        private readonly IRegistration _registration;

        /// <param name="resourceAccessor">Unused: the dialog keeps its own texts.</param>
        public EnterRegistration(IEnterRegistration view, IRegistration registration, IResourceAccessor resourceAccessor)
        {
            _view = view;
            _registration = registration;
        }

        public void OnEnterRegistrationCode()
        {
            _view.ShowEnterRegistrationView();
        }

        /// <summary>
        /// A missing field or a refused code leaves the dialog open with the reason; an accepted code
        /// closes it.
        /// </summary>
        public void OnDoRegistration(string name, string code)
        {
            string warning = null;
            if (string.IsNullOrWhiteSpace(name))
            {
                warning = Properties.Resources.RegistrationNameMissing;
            }
            else if (string.IsNullOrWhiteSpace(code))
            {
                warning = Properties.Resources.RegistrationCodeMissing;
            }
            else
            {
                RegStatus status = _registration.Register(name, code);
                if (status == RegStatus.Registered)
                {
                    _view.CloseDialog();
                    DoRegistrationComplete?.Invoke();
                    return;
                }
                warning = status == RegStatus.Expired ? Properties.Resources.RegistrationCodeExpired : Properties.Resources.RegistrationCodeInvalid;
            }
            _view.UpdateWarning(warning, null);
        }
    }
}

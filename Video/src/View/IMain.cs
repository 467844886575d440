using System.Linq;
using System.Windows.Forms;
using System.ServiceProcess;

namespace Video.View
{
    /// <summary>
    /// Defines the passive View for the application. This includes setting and initialization of controls,
    /// updating of the view with data, etc.<br></br>
    /// On the whole this should be a passive view, responding to data change events from the presenter.
    /// </summary>
    internal interface IMain
    {
        /// <summary>
        /// Indicates if the form is showing a nested modal dialog; this is used to suppress closing events if we are
        /// in a dialog.
        /// </summary>
        /// <returns></returns>
        bool IsShowingModalDialogs();

        // The .NET Framework form object.
        Form Form { get; }
    }

}

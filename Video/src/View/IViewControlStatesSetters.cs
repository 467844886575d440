/*
 * Lists the control toggles and status images that ViewControlStates drives as a run changes
 * state. Each Enable method takes the new enabled state, and each SetStatusImage method switches
 * the status icon to one of four looks.
 */
using System.Windows.Forms;

using SharedCS;
using SharedCS.Scanner;

namespace Video.View
{
    /// <summary>
    /// Defines the logic for handling control states in the view. 
    /// </summary>
    public interface IViewControlStatesSetters
    {
        void EnableAddFolderButton(bool state);
        void EnableAddFolderMenuItem(bool state);
        void EnableAddRuleButton(bool state);
        void EnableRemoveFolderButton(bool state);
        void EnableStopButton(bool state);
        void EnableStartButton(bool state);
        void EnablePreferencesMenuItem(bool state);
        void SetStatusImageToActive();
        void SetStatusImageToPaused();
        void SetStatusImageToInfo();
        void SetStatusImageToWarning();
    }
}

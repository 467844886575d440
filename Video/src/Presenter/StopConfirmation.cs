/*
 * Asks the user to confirm stopping through a task dialog owned by the main view's form, and
 * raises StopConfirmedClicked only when the user picks Finish. The request is ignored while a task
 * dialog is already open or the main view is showing modal dialogs, so these prompts do not stack.
 */
using SharedCS;
using System.Windows.Forms;
using Video.View;

namespace Video.Presenter
{
    internal class StopConfirmation
    {
        public readonly IMain _iMainView;
        public StopConfirmation(IMain iMainView)
        {
            _iMainView = iMainView;
        }

        public delegate void CloseMainDlgHandler();
        public delegate void StopConfirmedClickedHandler();
        public event StopConfirmedClickedHandler StopConfirmedClicked;

        /// <summary>
        /// Cancel is Button1 and Finish is Button2, so callers compare the returned value against
        /// Button2 to detect a confirmed stop.
        /// </summary>
        public CustomTaskDialog.ButtonEnum ShowCustomTaskDialog(Form parent)
        {
            CustomTaskDialog.ButtonEnum returnValue =
            CustomTaskDialog.ShowCustomTaskDialogSync(
                new CustomTaskDialogConfig()
                {
                    parent = parent,
                    button1String = Properties.Resources.CancelBtnText,
                    button2String = Properties.Resources.FinishBtnText,
                    icon = SharedCS.Properties.Resources.alert,
                    titleString = Properties.Resources.StopConfirmationTitleText,
                    contentString = Properties.Resources.StopConfirmationContentText,
                    headerString = Properties.Resources.StopConfirmationHeaderText,
                    acceptButton = CustomTaskDialog.ButtonEnum.Button2,
                    cancelButton = CustomTaskDialog.ButtonEnum.Button1,
                }
            );

            return returnValue;
        }

        public void OnShowStopConfirmationView()
        {
            // When this guard fails, the request is dropped without showing anything or raising
            // the event.
            if (!CustomTaskDialog.TaskDialogOpen && !_iMainView.IsShowingModalDialogs())
            {
                CustomTaskDialog.ButtonEnum exitCode = ShowCustomTaskDialog(_iMainView.Form);

                // Cancel or any other result does nothing, and the null check skips raising when
                // nobody has subscribed.
                if (exitCode.Equals(CustomTaskDialog.ButtonEnum.Button2) && StopConfirmedClicked != null)
                {
                    StopConfirmedClicked();
                }
            }
        }
    }
} // end namespace

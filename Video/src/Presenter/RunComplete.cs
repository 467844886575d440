/*
 * Shows the run-complete task dialog with the total space reclaimed and raises ViewReportClicked
 * when the user picks the view-report button. OnShowRunCompleteView skips the dialog, and with it
 * the event, while another task dialog is open or the main view reports modal dialogs.
 * ShowCustomTaskDialog returns whichever button closed the dialog.
 */
using System;
using Video.View;
using System.Windows.Forms;
using Video.Properties;
using SharedCS;

namespace Video.Presenter
{
    class RunComplete
    {
        public readonly IMain _iMainView;

        public delegate void CloseMainDlgHandler();

        public delegate void ViewReportClickedHandler();
        public event ViewReportClickedHandler ViewReportClicked;

        public RunComplete(IMain iMainView)
        {
            _iMainView = iMainView;
        }

        // Show a custom task dialog
        public CustomTaskDialog.ButtonEnum ShowCustomTaskDialog(Form parent,
            ulong total_reclaimed)
        {
            // Button1 is Close and also the cancel button, Button2 is View Report and the accept
            // button, so only Button2 leads to the report.
            CustomTaskDialog.ButtonEnum result =
                CustomTaskDialog.ShowCustomTaskDialogSync(new CustomTaskDialogConfig()
                {
                    parent = parent,
                    button1String = Resources.CloseBtnText,
                    button2String = Resources.ViewReportBtnText,
                    icon = Resources.info,

                    titleString = Resources.RunCompleteTitleText,
                    contentString = String.Format(Resources.RunCompleteTotalReclaimed,
                                        NumUtils.FormatByteSize(total_reclaimed.ToString()))
                                    + "\n\n" + Resources.RunCompleteContentText,

                    headerString = Resources.RunCompleteHeaderText,

                    acceptButton = CustomTaskDialog.ButtonEnum.Button2,
                    cancelButton = CustomTaskDialog.ButtonEnum.Button1,
                });
            return result;
        }

        public void OnShowRunCompleteView(ulong total_reclaimed)
        {
            // When either check fails the run-complete notice is dropped, not shown later.
            if (!CustomTaskDialog.TaskDialogOpen && !_iMainView.IsShowingModalDialogs())
            {
                var result = ShowCustomTaskDialog(_iMainView.Form,
                    total_reclaimed);
                if (result.Equals(CustomTaskDialog.ButtonEnum.Button2))
                {
                    // With no subscribers the button choice has no further effect.
                    if (ViewReportClicked != null)
                        ViewReportClicked();
                }
            }
        }
    }
}

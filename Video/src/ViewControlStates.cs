/*
 * Turns the lifecycle of a run (starting, started, running, pausing, paused, resuming, stopping,
 * stopped, fatal error) and folder selection changes into enabled states, status text and status
 * images, pushed through IViewControlStatesSetters and IStatusView. The only state kept between
 * calls is the remembered Add Rule state. OnSingleSelection records it, the run states force the
 * button off, and OnLocationsChanged restores it together with Remove and Start, which follow
 * whether any root locations are included. OnRunStopped and OnFatalError both call
 * OnLocationsChanged to return to the idle layout, and OnRunStopped and OnRunPaused check product
 * registration to choose between normal and licence-expired text.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;

using SharedCS;
using SharedCS.Scanner.Model;
using SharedCS.Scanner.View;
using SharedCS.RegistrationEntry;
using SharedCS.RegistrationEntry.Model;

namespace Video
{
    using Properties;
    using View;

    /// <summary>
    /// Implements the control state handling in the view.
    /// </summary>
    public class ViewControlStates
    {
        /// <summary>
        /// All control enable changes and status image changes in this class go through this
        /// setter.
        /// </summary>
        private IViewControlStatesSetters _viewControlStatesSetter;

        /// <summary>
        /// Target for the status bar text and the Start button label.
        /// </summary>
        private IStatusView _statusView;

        /// <summary>
        /// Queried when a run stops or pauses to decide whether the licence-expired status is
        /// shown.
        /// </summary>
        private IRegisterProduct _productRegistration;
        /// <summary>
        /// Supplies the included root locations and the progress figures shown while a run is
        /// going.
        /// </summary>
        private IDataStorageCoordinator _dataStorageCoordinator;

        /// <summary>
        /// This is used to remember the original enabled state for the AddRule button. The reason for this is the onLocationChanged event handler has the ability to
        /// change the state depending on whether something is selected, but in the RunStarting state its set to false as we don't want to change settings after a run has
        /// started then when the run has completed we need to revert it back to the original setting.
        /// </summary>
        private bool _addRulesEnabledState;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="viewControlStatesSetter"></param>
        /// <param name="statusView"></param>
        /// <param name="productRegistration"></param>
        /// <param name="dataStorageCoordinator"></param>
        public ViewControlStates(IViewControlStatesSetters viewControlStatesSetter, IStatusView statusView, IRegisterProduct productRegistration, IDataStorageCoordinator dataStorageCoordinator)
        {
            _viewControlStatesSetter = viewControlStatesSetter;
            _statusView = statusView;
            _productRegistration = productRegistration;
            _dataStorageCoordinator = dataStorageCoordinator;
            // Starts true so OnLocationsChanged enables Add Rule until a single selection says
            // otherwise.
            _addRulesEnabledState = true;
        }

        /// <summary>
        /// Enables Add Rule only when the selected folder has sub folders, and keeps that value so
        /// OnLocationsChanged can restore it after a run has forced the button off.
        /// </summary>
        public void OnSingleSelection(bool hasSubFolders)
        {
            _viewControlStatesSetter.EnableAddRuleButton(hasSubFolders);
            _addRulesEnabledState = hasSubFolders;
        }

        /// <summary>
        /// Sets the idle layout. Remove and Start are enabled only when at least one root location
        /// is included; with zero locations both stay disabled and the plain ready text is shown.
        /// </summary>
        public void OnLocationsChanged()
        {

            bool isLocationAvilable = false;
            if (_dataStorageCoordinator.RootIncludedLocations.Count > 0)
            {
                isLocationAvilable = true;
            }

            // Reapplies the remembered state, because the run states switch Add Rule off without
            // changing the field.
            _viewControlStatesSetter.EnableAddRuleButton(_addRulesEnabledState);
            _viewControlStatesSetter.EnableRemoveFolderButton(isLocationAvilable);
            _viewControlStatesSetter.EnableStartButton(isLocationAvilable);

            if (isLocationAvilable)
            {
                _statusView.SetStatusText(Resources.StatusBarReadyWithLocations);
            }
           else
            {
                _statusView.SetStatusText(Resources.StatusBarReady);
            }
        }

        /// <summary>
        /// Locks every editing control while a run starts; Start is disabled too, so Stop is the
        /// only usable button.
        /// </summary>
        public void OnRunStarting()
        {
            NXLogger.LogDebug("OnRunStarting called");

            _statusView.SetStatusText(Resources.StatusBarStarting);
            _viewControlStatesSetter.EnableAddFolderButton(false);
            _viewControlStatesSetter.EnableAddFolderMenuItem(false);
            _viewControlStatesSetter.EnableAddRuleButton(false);
            _viewControlStatesSetter.EnablePreferencesMenuItem(false);
            _viewControlStatesSetter.EnableRemoveFolderButton(false);
            _viewControlStatesSetter.EnableStopButton(true);
            _viewControlStatesSetter.EnableStartButton(false);
            _viewControlStatesSetter.SetStatusImageToActive();
        }

        /// <summary>
        /// Gives the same control layout as OnRunStarting; only the status text differs.
        /// </summary>
        public void OnRunResuming()
        {
            NXLogger.LogDebug("OnRunResuming called");

            _statusView.SetStatusText(Resources.StatusBarResuming);
            _viewControlStatesSetter.EnableAddFolderButton(false);
            _viewControlStatesSetter.EnableAddFolderMenuItem(false);
            _viewControlStatesSetter.EnableAddRuleButton(false);
            _viewControlStatesSetter.EnablePreferencesMenuItem(false);
            _viewControlStatesSetter.EnableRemoveFolderButton(false);
            _viewControlStatesSetter.EnableStopButton(true);
            _viewControlStatesSetter.EnableStartButton(false);
            _viewControlStatesSetter.SetStatusImageToActive();
        }

        /// <summary>
        /// Once the run is under way, Start is enabled again with the Pause label, so the same
        /// button now pauses the run. Stop stays enabled and the editing controls stay off. The
        /// status text is not changed here.
        /// </summary>
        public void OnRunStarted()
        {
            NXLogger.LogDebug("OnRunStarted called");

            _statusView.SetStartButtonText(Resources.StartButtonPause);
            _viewControlStatesSetter.EnableAddFolderButton(false);
            _viewControlStatesSetter.EnableAddFolderMenuItem(false);
            _viewControlStatesSetter.EnableAddRuleButton(false);
            _viewControlStatesSetter.EnablePreferencesMenuItem(false);
            _viewControlStatesSetter.EnableRemoveFolderButton(false);
            _viewControlStatesSetter.EnableStopButton(true);
            _viewControlStatesSetter.EnableStartButton(true);
            _viewControlStatesSetter.SetStatusImageToActive();
        }

        /// <summary>
        /// Guards OnRunRunning so that overlapping progress updates are not processed together.
        /// </summary>
        private readonly object dataLock = new object();

        public void OnRunRunning()
        {

            // TryEnter does not wait. If another call holds the lock, this call returns at once
            // and its update is dropped.
            if (Monitor.TryEnter(dataLock))
            {
                try
                {
                    // Get total number of transcoded files
                    // GetProgress must return at least four values in this order: transcoded
                    // count, total files, bytes saved, size. A shorter list throws on indexing.
                    List<ulong> progress = _dataStorageCoordinator.GetProgress();
                    ulong transcodedFiles = progress.ToArray()[0];
                    ulong totalFilesCount = progress.ToArray()[1];
                    ulong saving = progress.ToArray()[2];
                    ulong size = progress.ToArray()[3];
                    
                    // Both byte counts are formatted from their decimal string form before they go
                    // into the status text.
                    string formattedSaving = NumUtils.FormatByteSize(saving.ToString());
                    string formattedSize = NumUtils.FormatByteSize(size.ToString());

                    string status = null;
                    // A total of zero means no files found yet. While files remain, the number
                    // shown is the file in progress: 3 done of 10 shows 4 of 10. When all are
                    // done, 10 of 10 shows 10, not 11. If the done count were above the total,
                    // status would stay null and be passed on as null.
                    if (totalFilesCount == 0)
                    {
                        status = Properties.Resources.NoFilesFoundYet;
                    }
                    else if (transcodedFiles < totalFilesCount)
                    {
                        status = string.Format(Resources.StatusBarProcessingFiles, transcodedFiles + 1, totalFilesCount, formattedSaving, formattedSize);
                    }
                    else if (transcodedFiles == totalFilesCount)
                    {
                        status = string.Format(Resources.StatusBarProcessingFiles, transcodedFiles, totalFilesCount, formattedSaving, formattedSize);
                    }

                    _statusView.SetStatusText(status);
                }
                finally
                {
                    // Released in finally so that an exception from GetProgress or from formatting
                    // cannot leave the lock held.
                    Monitor.Exit(dataLock);
                }
            }

        }

        /// <summary>
        /// Disables every control, Stop and Start included, so nothing can be triggered while the
        /// run winds down.
        /// </summary>
        public void OnRunStopping()
        {
            NXLogger.LogDebug("OnRunStopping called");

            _statusView.SetStatusText(Resources.StatusBarStopping);
            _viewControlStatesSetter.EnableAddFolderButton(false);
            _viewControlStatesSetter.EnableAddFolderMenuItem(false);
            _viewControlStatesSetter.EnableAddRuleButton(false);
            _viewControlStatesSetter.EnablePreferencesMenuItem(false);
            _viewControlStatesSetter.EnableRemoveFolderButton(false);
            _viewControlStatesSetter.EnableStopButton(false);
            _viewControlStatesSetter.EnableStartButton(false);
            _viewControlStatesSetter.SetStatusImageToActive();
        }

        /// <summary>
        /// OnLocationsChanged runs first, so its ready text is then replaced by the warning text.
        /// It also restores Add Rule, Remove and Start from the location count, and the Start label
        /// goes back to Start.
        /// </summary>
        public void OnFatalError()
        {
            NXLogger.LogDebug("OnFatalError called");
            OnLocationsChanged();
            _statusView.SetStatusText(Properties.Resources.UnhandledExceptionWarning);
            _viewControlStatesSetter.EnableAddFolderButton(true);
            _viewControlStatesSetter.EnableAddFolderMenuItem(true);
            _viewControlStatesSetter.EnablePreferencesMenuItem(true);
            _viewControlStatesSetter.EnableStopButton(false);
            _viewControlStatesSetter.SetStatusImageToWarning();
            _statusView.SetStartButtonText(Resources.StartButtonStart);
        }

        /// <summary>
        /// As with stopping, every control is disabled until the paused state arrives.
        /// </summary>
        public void OnRunPausing()
        {
            NXLogger.LogDebug("OnRunPausing called");

            _statusView.SetStatusText(Resources.StatusBarPausing);
            _viewControlStatesSetter.EnableAddFolderButton(false);
            _viewControlStatesSetter.EnableAddFolderMenuItem(false);
            _viewControlStatesSetter.EnableAddRuleButton(false);
            _viewControlStatesSetter.EnablePreferencesMenuItem(false);
            _viewControlStatesSetter.EnableRemoveFolderButton(false);
            _viewControlStatesSetter.EnableStopButton(false);
            _viewControlStatesSetter.EnableStartButton(false);
            _viewControlStatesSetter.SetStatusImageToActive();
        }

        /// <summary>
        /// Picks the status from registration. A missing result, an unregistered product or an
        /// expired registration gives the licence-expired text and the warning image; any other
        /// result gives the ready text with the info image.
        /// </summary>
        public void OnRunStopped()
        {
            NXLogger.LogDebug("OnRunStopped called");

            AboutDetails e = null;
            _productRegistration.GetAboutDetails(ref e, false);

            _viewControlStatesSetter.SetStatusImageToInfo();

            if (e == null || !e.IsRegistered || e.IsRegistered &&
                e.RegistrationStatus == RegStatus.Expired )
            {
                _statusView.SetStatusText(Resources.StatusBarLicenceExpired);
                _viewControlStatesSetter.SetStatusImageToWarning();
            }
            else
            {
                _statusView.SetStatusText(Resources.StatusBarReady);
            }

            _statusView.SetStartButtonText(Resources.StartButtonStart);
            _viewControlStatesSetter.EnableAddFolderButton(true);
            _viewControlStatesSetter.EnableAddFolderMenuItem(true);
            _viewControlStatesSetter.EnablePreferencesMenuItem(true);
            _viewControlStatesSetter.EnableStopButton(false);
            // Runs last so Add Rule, Remove and Start follow the current locations. It also sets
            // the status text again from the location count, but leaves the status image chosen
            // above unchanged.
            OnLocationsChanged();
        }

        /// <summary>
        /// Uses the same registration check as OnRunStopped, with the paused image and paused text.
        /// Start is relabelled Resume and is enabled along with Stop, while the editing controls
        /// stay disabled.
        /// </summary>
        public void OnRunPaused()
        {
            NXLogger.LogDebug("OnRunPaused called");

            AboutDetails e = null;
            _productRegistration.GetAboutDetails(ref e, false);
            
            _viewControlStatesSetter.SetStatusImageToPaused();

            if (e == null || !e.IsRegistered || e.IsRegistered &&
                e.RegistrationStatus == RegStatus.Expired )
            {
                _statusView.SetStatusText(Resources.StatusBarLicenceExpired);
                _viewControlStatesSetter.SetStatusImageToWarning();
            }
            else
            {
                _statusView.SetStatusText(Resources.StatusBarPaused);
            }

            _statusView.SetStartButtonText(Resources.StartButtonResume);
            _viewControlStatesSetter.EnableAddFolderButton(false);
            _viewControlStatesSetter.EnableAddFolderMenuItem(false);
            _viewControlStatesSetter.EnableAddRuleButton(false);
            _viewControlStatesSetter.EnablePreferencesMenuItem(false);
            _viewControlStatesSetter.EnableRemoveFolderButton(false);
            _viewControlStatesSetter.EnableStopButton(true);
            _viewControlStatesSetter.EnableStartButton(true);
        }
    }
}

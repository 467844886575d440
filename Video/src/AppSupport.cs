/*
 * Adapts a video application to a shared desktop framework, and turns the state of a Windows
 * service into application events. ResourceAccessor answers the framework's text, image and icon
 * lookups, and SettingsProfilesAccessor reports that no settings profiles exist. ServiceController
 * wraps one named service and refreshes it before each status read. ServiceStatus polls that
 * status on the status view's timer and combines it with the data storage coordinator's scan
 * progress and fatal-error flag. From these it raises events for start, stop, pause, resume and
 * abort transitions. Its constructor starts the timer, so handlers attached later miss any ticks
 * that came before them.
 */
namespace Video
{
   using System;
   using System.Collections.ObjectModel;
   using System.Collections.Generic;
   using System.ServiceProcess;
   using SharedCS;

   /// <summary>
   /// Most members return an empty string or null, so shared dialogs that use them get blank text
   /// or no image. Only ReparsePointSelectedWarning, MsgBoxButtonClose and ApplicationIcon come
   /// from the project resources.
   /// </summary>
   public class ResourceAccessor : SharedCS.IResourceAccessor
	{
		/// <summary>
		/// A shared instance for callers that need the interface without creating their own.
		/// </summary>
		public static ResourceAccessor Accessor = new ResourceAccessor();

		public string AddFolderWindowTitle => "";
		public string LocationAlreadyAddedWarning => "";
		public string LocationAlreadyAddedWarningString => "";
		public string NotFileSystemDirWarning => "";
		public string NotFileSystemDirWarningString => "";
		public string ReparsePointSelectedWarning => Video.Properties.Resources.ReparsePointSelectedWarning;

		public System.Drawing.Bitmap AlertImage => null;

		public string MsgBoxTitleStopped => "";

		public string MsgBoxTitleSinglePassStopped => "";

		public string MsgBoxReportReadyHeader => "";

		public string MsgBoxButtonViewReport => "";

		public string MsgBoxButtonClose => Video.Properties.Resources.MsgBoxButtonClose;

		public string MsgBoxButtonCancel => "";

		public string MsgBoxButtonFinish => "";

		public string MsgBoxButtonPause => "";

		public string MsgBoxFinishingHeading => "";

		public string MsgBoxFinishingText => "";

		public string MsgBoxHeading => "";

		public string MsgBoxText => "";

		public string MsgBoxTitle => "";

		public System.Drawing.Bitmap InformationImage => null;

		public System.Drawing.Bitmap IndeterminateImage =>  null;


		public string EditFolderWindowTitle => "";


		public string LocationSameLevelAsSubFolderRulesWarning => "";

		public string LocationHasExcludeRulesWarning => "";

		public string FatalErrorMessagePrefix => "";

		public string FatalErrorMessageSuffix => "";

		public string NonFatalErrorMessagePrefix => "";

		public string NonFatalErrorMessageSuffix => "";

		public string ScanningUnexpectedErrorMessage => "";

		public string UnhandledExceptionWindowTitle => "";

		public string FailedToDeleteReport => "";

		public string NoEventSource => "";

		public string LocationsNotAccessibleTitle => string.Empty;
		public string LocationsNotAccessibleHeader => string.Empty;
		public string LocationsNotAccessibleContent => string.Empty;

		public System.Drawing.Icon ApplicationIcon => Video.Properties.Resources.video_app_icon;

		public string ErrorDlgContinueButtonText => "";
		public string ErrorDlgOkButtonText => "";
		public string ReportsDlgOutOfDateWarning => "";
     
	   public string InformationTitleText => "";

		public string RegisterDlgMeteredTitleText => "";
		public string RegisterDlgNonMeteredTitleText => "";
		public string RegisterDlgMeteredTopText => "";
		public string RegisterDlgNonMeteredTopText => "";
		public string RegisterDlgSubscriptionTopText => "";
		public string RegisterDlgSubscriptionTitleText => "";
     
	   /// <summary>
	   /// All three licence dialog button labels reuse the close-button resource text, so they show
	   /// the same word.
	   /// </summary>
	   public string LicenceDialogClose => MsgBoxButtonClose;
		public string LicenceDialogExit => MsgBoxButtonClose;
		public string LicenceDialogContinue => MsgBoxButtonClose;

		/// <summary>
		/// A fixed colour, not read from the resources.
		/// </summary>
		public System.Drawing.Color WarningTextColour => System.Drawing.Color.DarkRed;

		public string RegistrationHelpLinkText => "";
		public string AddNewSubscriptionKeyHelpLinkText => "";

    }

	/// <summary>
	/// Reports no profiles, an empty default name and no extra built-in profiles, whatever ID is
	/// passed.
	/// </summary>
	public class SettingsProfilesAccessor : SharedCS.Settings.IProfilesAccessor
	{
		public ReadOnlyCollection<SharedCS.Settings.IBaseProfile> GetProfiles()
		{
			var profiles = new List<SharedCS.Settings.IBaseProfile>();
			// Each call wraps a new empty list, so every caller gets its own empty collection that
			// it cannot add to.
			return profiles.AsReadOnly();
		}

		public string GetDefaultName()
		{
			return "";
		}

		public string GetExtraBuiltInProfileName(SharedCS.Settings.UniqueProfileID profileId)
		{
			return "";
		}
	   
	   public bool IsExtraBuiltInProfile(string strId)
      {
         return false;
      }

   }

   /// <summary>
   /// Has the same name as the library class, so the library type is always written with its full
   /// namespace here.
   /// </summary>
   public class ServiceController
   {
      private System.ServiceProcess.ServiceController _service;

      public ServiceController()
      {
         // Binds to the service by the name in the string; the status is read later, through the
         // property below.
         _service = new System.ServiceProcess.ServiceController("NXPowerLite Video");
      }

      public void StartService(string[] args)
      {
         // Start only requests the start, so the status first passes through StartPending, which
         // ServiceStatus turns into RunStarting or RunResuming.
         _service.Start(args);
      }

      /// <summary>
      /// Neither busy flag is read. A stop is requested only when the refreshed status is Running,
      /// so a call while pending or already stopped does nothing.
      /// </summary>
      public void StopService(bool isScanWorkerBusy, bool isAppWorkerBusy)
      {
         if (System.ServiceProcess.ServiceControllerStatus.Running == ServiceControllerStatus)
         {
            _service.Stop();
         }
      }

      /// <summary>
      /// Every read calls Refresh and asks the service again, so two reads in a row can return
      /// different states.
      /// </summary>
      public System.ServiceProcess.ServiceControllerStatus ServiceControllerStatus
      {
         get
         {
            //Update the service state  
            _service.Refresh();
            return _service.Status;
         }
      }
   }

   /// <summary>
   /// Transition events fire only when the polled status differs from the previous tick's, or after
   /// ForceRefresh. RunRunning fires on every tick while the service is running.
   /// </summary>
   public class ServiceStatus
   {
      public delegate void StateChangedHandler();
      public event StateChangedHandler RunStopped;
      public event StateChangedHandler RunStopping;
      public event StateChangedHandler RunStarted;
      public event StateChangedHandler RunStarting;
      public event StateChangedHandler RunResuming;
      public event StateChangedHandler RunPaused;
      public event StateChangedHandler RunPausing;
      public event StateChangedHandler RunRunning;
      public event StateChangedHandler RunAborted;
      public event StateChangedHandler RunAborting;
      public event StateChangedHandler FatalError;

      private ServiceController _svcController;
      private SharedCS.Scanner.View.IStatusView _statusView;
      private SharedCS.Scanner.Model.IDataStorageCoordinator _dataStorageCoordinator;
      private SharedCS.RegistrationEntry.Model.IRegisterProduct _iRegisterProduct;

      /// <summary>
      /// Starts at the enum default of zero, which is not a defined service status, so the first
      /// tick always counts as a change.
      /// </summary>
      private ServiceControllerStatus _lastStatus;
      /// <summary>
      /// Set from outside through Aborting and cleared only after RunAborted fires.
      /// </summary>
      private bool _aborting;
      /// <summary>
      /// Makes the next tick treat its status as changed; cleared at the end of every tick.
      /// </summary>
      private bool _refresh;


      public bool Aborting
      {
         set { _aborting = value; }
      }

      public ServiceStatus(ServiceController svcController, SharedCS.Scanner.View.IStatusView statusView, SharedCS.Scanner.Model.IDataStorageCoordinator dataStorageCoordinator, SharedCS.RegistrationEntry.Model.IRegisterProduct iRegisterProduct)
      {
         //kick the timer off
         _svcController = svcController;
         _statusView = statusView;
         _dataStorageCoordinator = dataStorageCoordinator;
         _iRegisterProduct = iRegisterProduct;

         // The handler is registered before the timer starts, so the first tick already reaches
         // OnTimer.
         _statusView.SetTimerTickHandler(new EventHandler(OnTimer));
         _statusView.StartTimer();
      }

      public bool InMidRun
      {
         get
         {
            // continue where we left off if it hadn't finished scanning or there are unprocessed files
            var filesRemain = 0 < _dataStorageCoordinator.GetCandidateFileUnproccessedCount();
            var scanRemains = !_dataStorageCoordinator.IsScanFinished(false);

            bool needOutstandingWork = scanRemains || filesRemain;
            // if stopped report whether work remains
            // if its still runnning then we're supposed to be finishing up so just finish those files off
            if (System.ServiceProcess.ServiceControllerStatus.Stopped == _svcController.ServiceControllerStatus)
            {
               // The same status is read twice and each read refreshes from the service, so the
               // second check can see a newer state than the first; only a service still stopped
               // on both reads reports outstanding work, and one started since counts as mid-run.
               if (System.ServiceProcess.ServiceControllerStatus.Stopped == _svcController.ServiceControllerStatus)
               {
                  return needOutstandingWork;
               }

               return true;
            }

            // Any status other than Stopped, including the pending ones, counts as mid-run without
            // checking storage.
            return true;

         }
      }


      /// <summary>
      /// Re-raises the transition event for the current status on the next tick even if the status
      /// is unchanged; RunRunning is not affected.
      /// </summary>
      public void ForceRefresh()
      {
         _refresh = true;
      }

      private bool StateChanged(ServiceControllerStatus status)
      {
         // Example: if the last status was Stopped and now it is Running, this returns true; if it
         // is Stopped twice in a row, it returns false unless a refresh was forced.
         return status != _lastStatus || _refresh;
      }

      /// <summary>
      /// Has the EventHandler signature so it can be passed to the status view's timer.
      /// </summary>
      public void OnTimer(object sender, EventArgs e)
      {
         OnTimer();
      }

      private void OnTimer()
      {
         // The status is read once, so the whole tick works from one snapshot.
         ServiceControllerStatus status = _svcController.ServiceControllerStatus;

         switch (status)
         {

            case ServiceControllerStatus.Running:
               {
                  if ((null != RunStarted) && StateChanged(status))
                  {
                     NXLogger.LogDebug("ServiceStatus.RunStarted evt triggered");
                     RunStarted();
                  }

                  if (null != RunRunning)
                  {
                     RunRunning();
                  }

               }
               break;

            case ServiceControllerStatus.Stopped:
               {
                  // The branches are checked in order: fatal error, abort, finished, then paused.
                  // Example: two unprocessed files with no fatal error and no abort gives
                  // RunPaused. With no FatalError handler attached, a fatal error falls through to
                  // the later checks.
                  if (StateChanged(status))
                  {
                     var filesRemain = 0 < _dataStorageCoordinator.GetCandidateFileUnproccessedCount();
                     var scanRemains = !_dataStorageCoordinator.IsScanFinished(false);

                     var resumable = scanRemains || filesRemain;

                     var fatalErrorExists = _dataStorageCoordinator.FatalExceptionThrown();
                     if (fatalErrorExists && (null != FatalError))
                     {
                        NXLogger.LogDebug("ServiceStatus.FatalError evt triggered");
                        // The status is recorded before the handler runs; the same assignments
                        // repeat at the end of the tick.
                        _lastStatus = status;
                        _refresh = false;
                        FatalError();
                     }
                     else if (_aborting && (null != RunAborted))
                     {
                        NXLogger.LogDebug("ServiceStatus.RunAborted evt triggered");
                        // A stop with the abort flag set raises RunAborting while the stop is
                        // pending and RunAborted once stopped; only then is the flag cleared.
                        RunAborted();
                        _aborting = false;        // reset abort so’s we don’t go round in an infinite loop
                     }
                     else if (!resumable && (null != RunStopped))
                     {
                        NXLogger.LogDebug("ServiceStatus.RunStopped evt triggered");
                        RunStopped();
                     }
                     else if (resumable && (null != RunPaused))
                     {
                        NXLogger.LogDebug("ServiceStatus.RunPaused evt triggered");
                        RunPaused();
                     }
                  }
               }
               break;

            case ServiceControllerStatus.StopPending:
               {
                  // Unlike the Stopped case, storage is queried on every tick here, even when
                  // nothing has changed.
                  var filesRemain = 0 < _dataStorageCoordinator.GetCandidateFileUnproccessedCount();
                  var scanRemains = !_dataStorageCoordinator.IsScanFinished(false);

                  var resumable = scanRemains || filesRemain;

                  var fatalErrorExists = _dataStorageCoordinator.FatalExceptionThrown();

                  if (StateChanged(status))
                  {
                     if (_aborting && (null != RunAborting))
                     {
                        NXLogger.LogDebug("ServiceStatus.RunAborting evt triggered");
                        RunAborting();
                     }
                     else if (!fatalErrorExists && resumable && (null != RunPausing))
                     {
                        NXLogger.LogDebug("ServiceStatus.RunPausing evt triggered");
                        RunPausing();
                     }
                     else if ((!resumable || resumable && fatalErrorExists) && (null != RunStopping))
                     {
                        NXLogger.LogDebug("ServiceStatus.RunStopping evt triggered");
                        RunStopping();
                     }
                  }
               }
               break;


            case ServiceControllerStatus.StartPending:
               {
                  var filesRemain = 0 < _dataStorageCoordinator.GetCandidateFileUnproccessedCount();
                  var scanRemains = !_dataStorageCoordinator.IsScanFinished(false);

                  var resumable = scanRemains || filesRemain;

                  var fatalErrorExists = _dataStorageCoordinator.FatalExceptionThrown();

                  if (StateChanged(status))
                  {
                     // Example: an unfinished scan with no fatal error raises RunResuming; a
                     // finished, empty run, or any run with a fatal error, raises RunStarting
                     // instead.
                     if (resumable && !fatalErrorExists && (null != RunResuming))
                     {
                        NXLogger.LogDebug("ServiceStatus.RunResuming evt triggered");
                        RunResuming();
                     }
                     else if (!resumable || resumable && fatalErrorExists)
                     {
                        if (null != RunStarting)
                        {
                           NXLogger.LogDebug("ServiceStatus.RunStarting evt triggered");
                           RunStarting();
                        }
                     }
                  }
               }
               break;
         }
     
         // Statuses with no case, such as Paused or ContinuePending, raise nothing but are still
         // recorded. A forced refresh is used up by this tick whether or not an event fired.
         _lastStatus = status;
         _refresh = false;
      }
   }
}

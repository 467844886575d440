/*
 * Hosts the scanner as a Windows service with no user interface: status, button, dialog and timer
 * members do nothing, and the work runs on two BackgroundWorkers. The presenter drives these
 * workers through the handler, run, cancel and busy members. OnStart may first pass locations read
 * from the start arguments to the presenter, then starts it. OnStop tells the presenter to stop
 * and then waits until neither worker is busy, asking the service control manager for more time
 * while it waits. Stop asks the control manager to stop the service unless it is already stopped
 * or stopping.
 */
using System.ServiceProcess;
using SharedCS.Scanner.View;
using System.ComponentModel;
using SharedCS;
using System.Threading;
using static SharedCS.Scanner.Model.StorageFactory;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VideoService
{
    public partial class Service1 : ServiceBase, IScanner, IStatusView, IService
    {
        /// <summary>
        /// Set through SetPresenter after construction; OnStart and OnStop dereference it, so it
        /// must be set before the service is run.
        /// </summary>
        SharedCS.Scanner.Presenter _presenter = null;

        StorageType _storageTypeTrait;

        public Service1(StorageType storageTypeTrait)
        {
            _storageTypeTrait = storageTypeTrait;

            InitializeComponent();
        }

        public void SetPresenter(SharedCS.Scanner.Presenter presenter)
        {
            _presenter = presenter;
        }

        protected override void OnStart(string[] args)
        {
            NXLogger.LogInfo("Service started");
            base.OnStart(args);

            // Only for storage types other than in-memory: args[0] must be a JSON array of
            // Location objects, so an argument of "[]" passes an empty list to SetLocations.
            if (StorageType._InMemCollectiveStorage != _storageTypeTrait && 0 < args.Length)
            {
                List<Location> locs = JsonConvert.DeserializeObject<List<Location>>(args[0]);
                _presenter.SetLocations(locs);
            }

            // Runs for every storage type, after any locations have been set, so the presenter
            // starts with them in place.
            _presenter.OnStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
            NXLogger.LogInfo("Service stopped");
            _presenter.OnStopService();

            // Wait for background workers to quiesce
            while (backgroundWorkerApp.IsBusy || backgroundWorkerScan.IsBusy)
            {
                Thread.Sleep(1000);
                RequestAdditionalTime(5000);
            }
        }

        #region IScanner Members

        public string GetStartButtonText()
        {
            // There is no button, so an empty string is returned.
            return "";
        }

        #endregion IScanner Members

        #region IStatusView Members

        public void SetStatusText(string text)
		{
		}

		public void SetStatusVisible(bool isVisible)
		{
		}

		#endregion

        #region IView members

        public void SetStartButtonText(string btnText)
        {
        }
        #endregion IView Members

        #region IMiniGUIView Members

        /// <summary>
        /// Both workers are already created in InitializeComponent, so there is nothing to create
        /// here.
        /// </summary>
        public void CreateBackgroundWorker()
        {
            return;
        }
        #endregion

        #region IGuiView members

        public void ShowAboutDlg()
        {
            return;
        }
        #endregion IMainView Members

        #region ServiceView Members

        public void StopBackgroundWorkerScan()
        {
            // CancelAsync only sets CancellationPending, and it throws InvalidOperationException
            // unless SetBackgroundWorkerScanCancellation(true) was called first. The DoWork
            // handler must poll IsBackgroundWorkerScanCancellationPending and return on its own.
            this.backgroundWorkerScan.CancelAsync();
        }

        public bool IsBackgroundWorkerScanCancellationPending()
        {
            return this.backgroundWorkerScan.CancellationPending;
        }

        public bool IsBackgroundWorkerScanBusy()
        {
            // A null worker is reported as not busy instead of throwing.
            if (backgroundWorkerScan == null)
                return false;

            return this.backgroundWorkerScan.IsBusy;
        }

        /// <summary>
        /// Handlers stack, so adding the same handler twice runs it twice; pair each call with
        /// UnSetBackgroundWorkerOnStartHandler.
        /// </summary>
        public void SetBackgroundWorkerOnStartHandler(DoWorkEventHandler onStartHandler)
        {
            this.backgroundWorkerScan.DoWork += onStartHandler;
        }

        public void UnSetBackgroundWorkerOnStartHandler(DoWorkEventHandler onStartHandler)
        {
            this.backgroundWorkerScan.DoWork -= onStartHandler;
        }

        public void SetBackgroundWorkerOnFinishedHandler(RunWorkerCompletedEventHandler onFinishedHandler)
        {
            this.backgroundWorkerScan.RunWorkerCompleted += onFinishedHandler;
        }

        public void UnSetBackgroundWorkerOnFinishedHandler(RunWorkerCompletedEventHandler onFinishedHandler)
        {
            this.backgroundWorkerScan.RunWorkerCompleted -= onFinishedHandler;
        }

        public void SetBackgroundWorkerScanCancellation(bool allowCancellation)
        {
            this.backgroundWorkerScan.WorkerSupportsCancellation = allowCancellation;
        }

        public void RunBackgroundWorkerASync()
        {
            // RunWorkerAsync throws InvalidOperationException if the worker is already busy, so
            // callers should check IsBackgroundWorkerScanBusy first.
            this.backgroundWorkerScan.RunWorkerAsync();
        }

        public void SetBackgroundWorkerAppOnStartHandler(DoWorkEventHandler onStartHandler)
        {
            // The app worker's members mirror the scan worker's, with the same ordering and
            // cancellation rules.
            this.backgroundWorkerApp.DoWork += onStartHandler;
        }

        public void UnSetBackgroundWorkerAppOnStartHandler(DoWorkEventHandler onStartHandler)
        {
            this.backgroundWorkerApp.DoWork -= onStartHandler;
        }

        public void SetBackgroundWorkerAppOnFinishedHandler(RunWorkerCompletedEventHandler onFinishedHandler)
        {
            this.backgroundWorkerApp.RunWorkerCompleted += onFinishedHandler;
        }

        public void UnSetBackgroundWorkerAppOnFinishedHandler(RunWorkerCompletedEventHandler onFinishedHandler)
        {
            this.backgroundWorkerApp.RunWorkerCompleted -= onFinishedHandler;
        }

        public void RunBackgroundWorkerAppASync()
        {
            this.backgroundWorkerApp.RunWorkerAsync();
        }

        public void SetBackgroundWorkerAppCancellation(bool allowCancellation)
        {
            this.backgroundWorkerApp.WorkerSupportsCancellation = allowCancellation;
        }

        public void StopBackgroundWorkerApp()
        {
            this.backgroundWorkerApp.CancelAsync();
        }

        public bool IsBackgroundWorkerAppBusy()
        {
            if (backgroundWorkerApp == null)
                return false;

            return this.backgroundWorkerApp.IsBusy;
        }

        public bool IsBackgroundWorkerAppCancellationPending()
        {
            return this.backgroundWorkerApp.CancellationPending;
        }

        /// <summary>
        /// The service has no timer, so the presenter's tick handler is never called here.
        /// </summary>
        public void StartTimer()
        {
            // Timer not needed for service
        }

        public void StopTimer()
        {
            // Timer not needed for service
        }

        public void SetTimerTickHandler(System.EventHandler OnTimerTick)
        {
            // Timer not needed for service
        }

        public void UnsetTimerTickHandler(System.EventHandler OnTimerTick)
        {
            // Timer not needed for service
        }

        #endregion

		public void Stop()
		{
			using (ServiceController ctl = new ServiceController("NXPowerLite Video"))
			{
				// Refresh reads the current status from the control manager instead of a cached
				// value. A stopped or stop-pending service is left alone, because
				// ServiceController.Stop would throw on a service that is already stopped.
				ctl.Refresh();
				switch (ctl.Status)
				{
					case ServiceControllerStatus.Stopped:
					case ServiceControllerStatus.StopPending:
						break;
					default:
						ctl.Stop();
						break;
				}
			}
		}


	}
}

/*
 * Declares what the scan presenter needs from its host: the window's button text and dialog,
 * status display and timer, and the two background workers with their handlers and cancellation.
 * The presenter uses the IService it is given, or else casts the IScanner view to IService.
 */
using System;
using System.ComponentModel;

namespace SharedCS.Scanner.View
{
    /// <summary>
    /// The scan's view: the dashboard's main window, or the service, which has no window.
    /// </summary>
    public interface IScanner
    {
        string GetStartButtonText();
        /// <summary>
        /// The presenter calls this in its constructor before it sets any worker handlers.
        /// </summary>
        void CreateBackgroundWorker();
        void ShowAboutDlg();
    }

    /// <summary>
    /// Each tick handler set with SetTimerTickHandler is removed with the matching Unset call.
    /// </summary>
    public interface IStatusView
    {
        void SetStatusText(string text);
        void SetStartButtonText(string btnText);
        void SetStatusVisible(bool isVisible);
        void StartTimer();
        void StopTimer();
        void SetTimerTickHandler(EventHandler OnTimerTick);
        void UnsetTimerTickHandler(EventHandler OnTimerTick);
    }

    /// <summary>
    /// The two background workers that the scan presenter drives (scan and app), and the stop
    /// request.
    /// </summary>
    public interface IService
    {
        void StopBackgroundWorkerScan();
        bool IsBackgroundWorkerScanCancellationPending();
        bool IsBackgroundWorkerScanBusy();
        /// <summary>
        /// The scan worker's and app worker's finished handlers are both OnWorkerFinished, which
        /// counts down until both workers are done.
        /// </summary>
        void SetBackgroundWorkerOnStartHandler(DoWorkEventHandler onStartHandler);
        void UnSetBackgroundWorkerOnStartHandler(DoWorkEventHandler onStartHandler);
        void SetBackgroundWorkerOnFinishedHandler(RunWorkerCompletedEventHandler onFinishedHandler);
        void UnSetBackgroundWorkerOnFinishedHandler(RunWorkerCompletedEventHandler onFinishedHandler);
        /// <summary>
        /// The presenter turns cancellation on for both workers, so the stop calls can cancel them.
        /// </summary>
        void SetBackgroundWorkerScanCancellation(bool allowCancellation);
        void RunBackgroundWorkerASync();
        void SetBackgroundWorkerAppOnStartHandler(DoWorkEventHandler onStartHandler);
        void UnSetBackgroundWorkerAppOnStartHandler(DoWorkEventHandler onStartHandler);
        void SetBackgroundWorkerAppOnFinishedHandler(RunWorkerCompletedEventHandler onFinishedHandler);
        void UnSetBackgroundWorkerAppOnFinishedHandler(RunWorkerCompletedEventHandler onFinishedHandler);
        void RunBackgroundWorkerAppASync();
        void SetBackgroundWorkerAppCancellation(bool allowCancellation);
        void StopBackgroundWorkerApp();
        bool IsBackgroundWorkerAppBusy();
        bool IsBackgroundWorkerAppCancellationPending();
        /// <summary>
        /// Called after both workers finish when the presenter was built to show the report and
        /// stop.
        /// </summary>
        void Stop();
    }
}

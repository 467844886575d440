/*
 * Simulates an optimizer worker that takes candidate files from shared storage until the scan
 * finishes or the app asks to cancel. Init must run first, because it supplies the presenter
 * (semaphore and cancel flag), the storage coordinator and the counter names. The same coordinator
 * object serves as both the scan-status source and the file accessor. Each file is marked
 * InProgress, held for two seconds, then given either a random error code or a size of 60% of the
 * original. The result is then recorded, unless the code equals the user-cancelled value.
 */
using SharedCS;
using SharedCS.Scanner;
using SharedCS.Scanner.Model;
using SharedCS.RegistrationEntry.Model;
using System;
using System.Diagnostics;
using System.Threading;
using VideoShared;

namespace Video
{
    public class DummyProcess : ICustomApplicationProcess
    {
        // members
        private IPresenter _scanPresenter = null;
        private IDataStorageCoordinator _dataStorageCoordinator = null;
        private IJobDataAccessor _jobDataAccessor = null;
        private IStorageFileAccessor _storageFileAccessor = null;
        private ICustomCounters _customCounters = null;
        private IRegisterProduct _regProduct = null;

        // C'tor
        public DummyProcess()
        {
        }

        // functions
        public void Init(IPresenter presenter, IDataStorageCoordinator dataStorageCoordinator,
                         IJobDataAccessor jobDataAccessor, ICustomCounters customCounters, IRegisterProduct regProduct)
        {
            this._scanPresenter = presenter;
            this._dataStorageCoordinator = dataStorageCoordinator;
            this._jobDataAccessor = jobDataAccessor;
            // The coordinator is stored a second time as the file accessor, so both fields refer
            // to one object.
            this._storageFileAccessor = dataStorageCoordinator;
            this._customCounters = customCounters;
            this._regProduct = regProduct;
        }

        public void DoCustomProcess()
        {
            CandidateFile candidateFile = new CandidateFile();
            // Counts processed files; every third file is made to fail.
            int fileCount = 1;
            while (true) // Our analysis loop
            {
                // An IsNull result means the queue is empty right now, not necessarily that
                // scanning has ended.
                candidateFile = this._storageFileAccessor.GetNextCandidateFile();
                if (candidateFile.IsNull) // no more candidate files
                {
                    // If the scan is still running, the worker blocks on the presenter's semaphore
                    // until more work or a cancel arrives. It then checks for cancel and polls the
                    // queue again without advancing fileCount.
                    if (_dataStorageCoordinator.IsScanFinished(true))
                    {
                        NXLogger.LogDebug("Finished: Optimizer Background Worker");
                        NXLogger.LogTrace("Exit: Optimizer Background Worker");
                        break;
                    }
                    else
                    {
                        NXLogger.LogDebug("Semaphore.WaitOne: Optimizer Background Worker");
                        this._scanPresenter.AppSemaphore.WaitOne();
                        if (this._scanPresenter.IsAppCancellationPending())
                        {
                            NXLogger.LogDebug("CancellationPending: Optimizer Background Worker");
                            NXLogger.LogTrace("Exit: Optimizer Background Worker");
                            break;
                        }
                        continue;
                    }
                }


                // did we get cancel request
                if (this._scanPresenter.IsAppCancellationPending())
                {
                    NXLogger.LogDebug("CancellationPending: Optimizer Background Worker");
                    NXLogger.LogTrace("Exit: Optimizer Background Worker");
                    break;
                }
                NowProvider nowProvider = new NowProvider();
                // InProgress marks the file as taken before the simulated work starts.
                this._storageFileAccessor.SetCandidateFileProcessState(candidateFile.ID, (UInt64)MachineOptStatus.InProgress, nowProvider);

                // In dummy process we do the following:
                // Every file in process will have sleep of 2 seconds
                // Every 1/3 file will get a random error code
                // Other 2/3 files will have 60% reduction
                const UInt64 E_USER_CANCELLED = 207;
                // The stopwatch spans only the sleep and the result choice, so the elapsed time is
                // about two seconds.
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                System.Threading.Thread.Sleep(2000);
                UInt64 errorCode = 0;
                UInt64 newSize = 0;
                if ((fileCount % 3) == 0)
                {
                    Random rnd = new Random();
                    // Next's upper bound is exclusive, so codes fall in 200 to 224. This range
                    // includes E_USER_CANCELLED (207).
                    errorCode = (ulong)rnd.Next(200, 225);
                }
                else
                {
                    // The new size is 60% of the original, so a 1000-byte file becomes 600 and the
                    // log reports a reduction of 40.00%.
                    newSize = Convert.ToUInt64(candidateFile.OriginalFileSize * .6);
                }
                var timeCompressFileFinished = new NowProvider();
                stopwatch.Stop();
                TimeSpan ts = stopwatch.Elapsed;
                // Dividing milliseconds by 10 gives hundredths of a second, so an elapsed time of
                // 2.015 s prints as 00:00:02.01.
                String elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
                    ts.Hours, ts.Minutes, ts.Seconds,
                    ts.Milliseconds / 10);
                if (0 != errorCode)
                {
                    NXLogger.LogInfo(String.Format("Failed to compress file {0}, Error Code: {1}({2}), Elapsed Time: {3}",
                        candidateFile.Path, errorCode, this._customCounters.GetName((long)errorCode, mapValue: true, getInternalName: true), elapsedTime));
                }
                else
                {
                    NXLogger.LogInfo(String.Format("Compressed file {0}, Reduction = {1}%, Elapsed Time: {2}",
                        candidateFile.Path, ((double)(candidateFile.OriginalFileSize - newSize) / (double)candidateFile.OriginalFileSize * (double)100).ToString("N2"),
                        elapsedTime));

                }

                // When the random code is 207, no result is written, and the file keeps the
                // InProgress state set earlier.
                if (errorCode != E_USER_CANCELLED)
                {
                    // OPT_SUCCESS is kept for success; failures map the exit code to a counter group.
                    UInt64 FileCounterGroupID = (UInt64)VideoOptCounters.OPT_SUCCESS;
                    // set the counter group id according to the return value.
                    if (0 != errorCode)
                    {
                        // For example, error code 215 is passed as the int 215 to the exit-code
                        // mapping, and the group it returns replaces OPT_SUCCESS.
                        FileCounterGroupID = (UInt64)FileCounterGroups.MapExitCodesToFileCounterGroups((int)errorCode);
                    }
                    // Set count and storage file state
                    this._storageFileAccessor.SetCandidateFileProcessedResult(candidateFile.ID, FileCounterGroupID, newSize, timeCompressFileFinished);
                }


                // did we get cancel request
                if (this._scanPresenter.IsAppCancellationPending())
                {
                    NXLogger.LogDebug("CancellationPending: Optimizer Background Worker");
                    NXLogger.LogTrace("Exit: Optimizer Background Worker");
                    break;
                }

                // Advances only after a file is fully handled, so the third, sixth and ninth
                // processed files, and so on, are the ones that fail.
                fileCount++;

                // End of one unit work (read from CandidaFile cache) until cache is empty
            }
        }
    }
}

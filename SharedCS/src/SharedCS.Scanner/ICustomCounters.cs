using System.Collections.Generic;
using SharedCS.BaseCounters;
using SharedCS.NETSystemWrappers;
using SharedCS.RegistrationEntry.Model;
using SharedCS.Scanner.Model;

namespace SharedCS.Scanner
{
    /// <summary>
    /// The product's names and rules for the file counter groups that results are stored under.
    /// </summary>
    public interface ICustomCounters
    {
        string GetName(long state, bool mapValue = false, bool getInternalName = false);
        bool IsExpectedFailure(long state);
        void LogCounters(Dictionary<string, IFileCounters> counters, bool useLogDebug, bool useSeparators);

        /// <summary>
        /// The group a candidate keeps until its result is stored: a file the run never finished.
        /// </summary>
        long UserCancelledValue();

        /// <summary>
        /// The group of a file that was optimised but kept its read-only flag off: counted as a
        /// success.
        /// </summary>
        long ReadOnlyRestoreFailedValue();
    }

    /// <summary>
    /// Decides whether a file found by the scan is a candidate: 1 for a candidate, else the counter
    /// group of the reason it is not.
    /// </summary>
    public interface ICustomFileFilter
    {
        long FilterStatus(INXFileInfo fileInfo);
    }

    /// <summary>
    /// The work done on the candidate files, on the app worker.
    /// </summary>
    public interface ICustomApplicationProcess
    {
        void Init(IPresenter presenter, IDataStorageCoordinator dataStorageCoordinator, IJobDataAccessor jobDataAccessor, ICustomCounters customCounters, IRegisterProduct regProductModel);
        void DoCustomProcess();
    }

    /// <summary>
    /// What the application process sees of the scan presenter.
    /// </summary>
    public interface IPresenter
    {
        System.Threading.Semaphore AppSemaphore { get; }
        bool IsAppCancellationPending();
        bool IsScanCancellationPending();
    }

    /// <summary>
    /// Jobs.job_status.
    /// </summary>
    public enum JobStatus { Jobstatus_Running = 0, Jobstatus_Success = 1, Jobstatus_Aborted = 2, Jobstatus_Failed = 3 }

    /// <summary>
    /// CandidateFileVector.process_status.
    /// </summary>
    public enum MachineOptStatus : ulong { NotProcessed = 0, InProgress = 1, ProcessSuccess = 2 }

    /// <summary>
    /// CandidateFileVector.opt_status of a file that was optimised.
    /// </summary>
    public enum VideoOptCounters : ulong { OPT_SUCCESS = 0 }
}

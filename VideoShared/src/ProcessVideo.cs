/*
 * ProcessVideo takes candidate files from storage one at a time and runs the external optimiser on
 * each as a child process. Init must be called before DoCustomProcess to supply the presenter,
 * storage, job data, counters and product model it uses. For each file the worker marks it in
 * progress, builds the command line, answers the child's progress prompts over redirected streams
 * and reads its output path, then maps the exit code to a counter group and stores the result. It
 * stops when the licence check fails, the scan has finished with no candidates left, or the
 * application is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Text;
using SharedCS;
using SharedCS.FileTypes;
using SharedCS.RegistrationEntry;
using SharedCS.RegistrationEntry.Model;
using SharedCS.Scanner;
using SharedCS.Scanner.Model;
using SharedCS.Settings;
using VideoShared;
using VideoShared.Properties;

namespace VideoShared
{
    /// <summary>
    /// Reports whether a marker file named disableStrictFiltering sits in the folder of the
    /// executing assembly.
    /// </summary>
    public class DisableStrictFilteringProperty
    {
        /// <summary>
        /// The return value says whether the check ran; on any exception it is false and value
        /// stays false, so the caller adds the flag only when both are true.
        /// </summary>
        public bool Read(out bool value)
        {
            bool retVal = true;
            value = false;

            try
            {
                string exeFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                value = File.Exists(exeFolder + "\\" + "disableStrictFiltering");
            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }
    }

	public class ProcessVideo : ICustomApplicationProcess
	{
        private IPresenter _scanPresenter;
        private IDataStorageCoordinator _dataStorageCoordinator;
        private IStorageFileAccessor _storageFileAccessor;
        private ICustomCounters _customCounters;
        private IRegisterProduct _regProductModel;
        private IRegistrySettings _registrySettings;
        private IJobDataAccessor _jobDataAccessor;
        /// <summary>
        /// Thread count used when no PerformanceIndex setting is stored.
        /// </summary>
        private readonly int DEFAULT_NUM_THREADS = 0;

        public ProcessVideo(IRegistrySettings regSettings)
        {
            _registrySettings = regSettings;
        }

		/// <summary>
		/// _storageFileAccessor is the same object as the coordinator, used through its file-access
		/// interface.
		/// </summary>
		public void Init(IPresenter presenter, IDataStorageCoordinator dataStorageCoordinator, IJobDataAccessor jobDataAccessor, ICustomCounters customCounters, IRegisterProduct regProductModel)
		{
			_scanPresenter = presenter;
			_dataStorageCoordinator = dataStorageCoordinator;
            _jobDataAccessor = jobDataAccessor;
			_storageFileAccessor = dataStorageCoordinator;
			_customCounters = customCounters;
			_regProductModel = regProductModel;
		}

		/// <summary>
		/// Maps the PerformanceIndex setting to a thread count: "0" gives 0, "1" gives half the
		/// cores when there are more than 2 (8 cores give 4) or else 1, and "2" gives 1. Any other
		/// non-empty value is not in the map and throws KeyNotFoundException.
		/// </summary>
		private int GetNumThreads()
		{
			Dictionary<string, int> perfIndexToThreadCountMap = new Dictionary<string, int>();

			perfIndexToThreadCountMap["0"] = 0;
			perfIndexToThreadCountMap["1"] = (Environment.ProcessorCount > 2) ? Environment.ProcessorCount / 2 : 1;
			perfIndexToThreadCountMap["2"] = 1;

			string perfIndex = _dataStorageCoordinator.GetSetting("PerformanceIndex");
			if (!string.IsNullOrEmpty(perfIndex))
			{
				return perfIndexToThreadCountMap[perfIndex];
			}

			return DEFAULT_NUM_THREADS;
		}

        /// <summary>
        /// Fails on a read error, an unregistered product or an expired registration, and logs a
        /// fatal event each time it fails.
        /// </summary>
        private bool IsValidLicence()
        {
            // Ensure registered and valid and not expired.
            AboutDetails aboutDetails = new AboutDetails();
			_regProductModel.GetAboutDetails(ref aboutDetails, false);
			if (null == aboutDetails || RegStatus.ReadError == aboutDetails.RegistrationStatus || !aboutDetails.IsRegistered
				|| (aboutDetails.IsRegistered && aboutDetails.IsExpired))
			{
				string logMsg = "Service not started as not registered or licence has expired.";
				NXEventLogger.LogDetectFatal(logMsg);
                return false;
            }
            return true;
        }


        public void DoCustomProcess()
		{
			CandidateFile candidateFile = new CandidateFile();
			// The licence is checked again before every file, so losing it stops the worker
			// between files.
			while(IsValidLicence() )
			{
				candidateFile = _storageFileAccessor.GetNextCandidateFile();
				// With no candidate, the worker either exits because the scan is done or waits for
				// the scan side to signal more work.
				if (candidateFile.IsNull)
				{
					if (_dataStorageCoordinator.IsScanFinished(/*alreadyLocked=*/ true))
					{
						NXLogger.LogDebug("Finished: Optimizer Background Worker" );
                        NXLogger.LogTrace("Exit: Optimizer Background Worker");
						return; 
					}
					// Wait until semaphore is signalled (which happens when scan background worker is completed or
					//   if it finds more candidate files )
					NXLogger.LogDebug("Semaphore.WaitOne: Optimizer Background Worker");
					_scanPresenter.AppSemaphore.WaitOne();
					if (_scanPresenter.IsAppCancellationPending())
					{
						NXLogger.LogDebug("CancellationPending: Optimizer Background Worker");
                        NXLogger.LogTrace("Exit: Optimizer Background Worker");
						return;
					}
				}
				else
				{
					if (_scanPresenter.IsAppCancellationPending())
					{
						NXLogger.LogDebug("CancellationPending: Optimizer Background Worker");
                        NXLogger.LogTrace("Exit: Optimizer Background Worker");
						return;
					}
				    var nowTimeProvider = new NowProvider();
                    // Marked in progress before the child starts; SetCandidateFileProcessedResult
                    // below records the outcome unless the user cancelled.
                    _storageFileAccessor.SetCandidateFileProcessState(candidateFile.ID, (ulong)MachineOptStatus.InProgress, nowTimeProvider);
				    bool includeReadOnlyFiles = _dataStorageCoordinator.IncludeReadOnlyFiles;

					Process process = null;
					var timer = new System.Diagnostics.Stopwatch();
					string outFileName = null;
					ulong processExitCode = 0;
					ulong counterGroup = 0; // Initialise to something
					bool launchFailed = false;
					try
					{
						// Configure the process using the StartInfo properties.
						process = new Process();
						process.StartInfo.FileName = "NXPVideoOptimizer.exe";
						// The path is quoted so spaces stay within one argument, and the flags
						// follow, e.g. "C:\a b.mp4" --gui --nodebug --numThreads=4 --overwrite.
						process.StartInfo.Arguments = "\"" + candidateFile.Path + "\"";
                        process.StartInfo.Arguments += " --gui --nodebug";
                        int numThreads = GetNumThreads();
						process.StartInfo.Arguments += " --numThreads=" + numThreads;
                        process.StartInfo.Arguments += " --overwrite";
                        if (includeReadOnlyFiles)
                        {
                            process.StartInfo.Arguments += " --includeReadOnlyFiles";
                        }

                        var exeStrictFiltering = new DisableStrictFilteringProperty();
					    bool strictFilteringDisabled = false;
					    if (exeStrictFiltering.Read(out strictFilteringDisabled))
					    {
					        if (true == strictFilteringDisabled)
					        {
					            process.StartInfo.Arguments += " --disableStrictFiltering";
					        }
					    }

                        // Shell execution must be off for stream redirection; stdin is redirected
                        // so the loop below can answer each progress line.
                        process.StartInfo.UseShellExecute = false;
						process.StartInfo.CreateNoWindow = true;
						process.StartInfo.RedirectStandardError = true;
						process.StartInfo.StandardOutputEncoding = System.Text.Encoding.UTF8;
						process.StartInfo.RedirectStandardOutput = true;
						process.StartInfo.RedirectStandardInput = true;

						timer.Start();
						process.Start();
						// stderr is read to its end alongside, so the child never blocks on it.
						process.StandardError.ReadToEndAsync();

						System.IO.StreamReader sReadOut = process.StandardOutput;
						// ReadLine blocks until the child writes a line or closes stdout. Lines
						// still buffered when it exits are read before the loop ends, so an
						// "outfile:" line written last is kept.
						while (!process.HasExited || !sReadOut.EndOfStream)
						{
							string nextLine = sReadOut.ReadLine();
							if( !string.IsNullOrEmpty( nextLine ) )
							{
								// Every progress line gets a reply: "x" when the scan or the
								// application is being cancelled, otherwise an empty line, flushed
								// at once so the child is not left waiting.
								if (nextLine.StartsWith("progress:", StringComparison.Ordinal))
								{
									System.IO.StreamWriter swIn = process.StandardInput;
									if (_scanPresenter.IsScanCancellationPending() || _scanPresenter.IsAppCancellationPending())
									{
										swIn.WriteLine("x");
									}
									else
									{
										swIn.WriteLine();
									}
									swIn.Flush();
								}
								else if (nextLine.StartsWith("outfile:", StringComparison.Ordinal))
								{
									// Skips the 8 characters of "outfile:" so the rest is the
									// output file path used later for the size check.
									outFileName = nextLine.Substring(8);
								}
							}
						}
						processExitCode = (ulong)(process.ExitCode);
				    }
					catch(Exception ex)
					{
                        // Any exception while starting or talking to the child counts as a launch
                        // failure and is recorded against the file as a handled job error.
                        NXLogger.LogError(string.Format("Exception Handler for Video Trancoding, error massage: {0}", ex.Message));
						launchFailed = true;
						var msg = string.Format("Video process failed to start. Error: {0}", ex.ToString());
						_jobDataAccessor.SetJobHandledError(candidateFile.Path, msg);
					}
					if (process != null)
						process.Dispose();

					string customCounterName = null;
					// A launch failure gets its own group (120); otherwise the exit code decides
					// the group.
					if (launchFailed)
					{
						counterGroup = (ulong)FileCounterGroups.Groups.FailedToLaunchOptimiserProcess;
						customCounterName = _customCounters.GetName((long)FileCounterGroups.Groups.FailedToLaunchOptimiserProcess, false, false);
                        NXLogger.LogDebug(customCounterName);
                    }
					else
					{
						if (0 != processExitCode)
						{
							// Exit code 0 leaves counterGroup at 0, which means success. Other codes
							// become group values, for example 207 becomes UserCancelled (107).
							counterGroup = ((ulong)(FileCounterGroups.MapExitCodesToFileCounterGroups((int)processExitCode)));
							// Passes the raw exit code with mapping and internal names on, so 207
							// is logged as UserCancelled.
							customCounterName = _customCounters.GetName((long)processExitCode, true, true);
						}
						NXLogger.LogDebug(String.Format("NXPVideoOptimizer exit code: {0}({1})", processExitCode, customCounterName));
					}
                    // The timer runs from launch through result mapping, so the elapsed time
                    // covers the child's whole run.
                    timer.Stop();

					var nowProvider = new NowProvider();
					// Printed as hours, minutes, seconds and hundredths, e.g. 1 h 2 min 3.456 s
					// gives 01:02:03.45; whole days are not shown.
					System.TimeSpan ts = timer.Elapsed;
					// Format and display the TimeSpan value.
					string elapsedTimeStr = String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
						ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
					UInt64 outputFileSize = 0;
					int dotIndex = candidateFile.Path.LastIndexOf(".");
                    string fileExtension = candidateFile.Path.Substring(dotIndex + 1);
                    string fileName = candidateFile.Path.Substring(0, dotIndex);


                    // A read-only restore failure still produced an output file, so it is measured
                    // like a success.
                    if (0 == counterGroup || (ulong)FileCounterGroups.Groups.RestoreReadOnlyPropertyFailed == counterGroup)
					{
						UInt64 fileSize = 0;
						// If the size cannot be read, outputFileSize stays 0 and no reduction line
						// is logged.
						if (BasicPathUtils.GetFileSize(outFileName, ref fileSize))
						{
							outputFileSize = fileSize;
							// Reduction is the share of the original size saved, e.g. 1000 bytes
							// down to 600 logs 40.00.
							NXLogger.LogInfo(String.Format("Compressed file {0}, Reduction = {1}%, Elapsed Time: {2}",
										candidateFile.Path, ((((double)candidateFile.OriginalFileSize - outputFileSize) / (double)candidateFile.OriginalFileSize) * 100.0d).ToString("N2"), elapsedTimeStr));
							if ((ulong)FileCounterGroups.Groups.RestoreReadOnlyPropertyFailed == counterGroup)
							{
								NXLogger.LogError(String.Format("Failed to restore read-only property for compressed file {0}",
											candidateFile.Path));
								String[] parameter = { String.Format(Resources.FailedToRestoreReadOnly, candidateFile.Path) };
								NXEventLogger.LogError((int)NXEventLogger.EventID.SuccessRestoreROFail, parameter);
                                //Show in GUI failure
                                _jobDataAccessor.SetJobHandledError(candidateFile.Path,_customCounters.GetName((long)FileCounterGroups.Groups.RestoreReadOnlyPropertyFailed,false,false));
                            }
                        }
					}
					else
					{
						NXLogger.LogInfo(String.Format("Failed to compress file: {0}, Status: {1}({2}), Elapsed Time: {3}",
							candidateFile.Path, counterGroup, customCounterName, elapsedTimeStr));
					}

					// Only record as completed if not user Cancelled in middle of it and trying to stop program entirely
					if( (ulong)FileCounterGroups.Groups.UserCancelled != counterGroup )
						_storageFileAccessor.SetCandidateFileProcessedResult( candidateFile.ID, counterGroup, outputFileSize, nowProvider );

					// Checked again after each file, so a cancellation during the run stops the
					// worker before it takes the next candidate.
					if (_scanPresenter.IsAppCancellationPending())
					{
						NXLogger.LogDebug("CancellationPending: Optimizer Background Worker");
                        NXLogger.LogTrace("Exit: Optimizer Background Worker");
						return;
					}

				}

			}
		}

	}

}

using System;
using SharedCS.Scanner;
using SharedCS.NETSystemWrappers;
using System.Diagnostics;
using SharedCS;

namespace VideoShared
{
    /// <summary>
    /// Pre-screens a file by running the optimiser in filter-only mode and turning its exit code
    /// into counter bits.
    /// </summary>
    public class VideoFileFilter : SharedCS.Scanner.ICustomFileFilter
    {
        Process _process;
        string _errorOutput;
        bool _processError;

        public long FilterStatus(INXFileInfo fileInfo)
        {
            // Normal bits take precedence
            // So if there's an error then that gets returned as the error
            // Custom Error codes can also be returned
            //
            // To log a custom counter set the bits you want to log
            // Then implement the counters 
            //  - in VideoShared.CounterGroups
            //  - in VideoShared.FileCounterGroups.MapExitCodesToFileCounterGroups function
            //      

            // Start the NXPVideoOptimizer with the "filteronly" flag.
            // This ensures the video is not optimised or transcoded
            // The filter will parse only the metadata to determine if it needs processing by LANLATRO.
            // The same logic will be applied as would during a full processing run.

            _errorOutput = null;
            _processError = false;
            System.Threading.Tasks.Task<string> errors;
            try
            {
                if (_process != null)
                    _process.Dispose();
                _process = new Process();
                _process.StartInfo.FileName = "NXPVideoOptimizer.exe";
                // The path is quoted so that names with spaces arrive as a single argument.
                _process.StartInfo.Arguments = "\"" + fileInfo.FullName + "\"";
                _process.StartInfo.Arguments += " " + "--filteronly --nodebug";
                _process.StartInfo.UseShellExecute = false;
                _process.StartInfo.CreateNoWindow = true;
                _process.StartInfo.RedirectStandardError = true;
                _process.StartInfo.StandardOutputEncoding = System.Text.Encoding.UTF8;
                _process.StartInfo.RedirectStandardOutput = true;
                _process.StartInfo.RedirectStandardInput = true;
                _process.Start();

                // Both pipes are read to their end while the child runs, so it never blocks on a
                // full one; stdout is not used.
                _process.StandardOutput.ReadToEndAsync();
                errors = _process.StandardError.ReadToEndAsync();

                // Wait for the process to return
                while (!_process.HasExited)
                {
                    // A while loop is used here, rather than _process.WaitForExit() to work around an issue with
                    // calling WaitForExit and .Stop() simultaneously. This only appears to occur when using y4mpipe
                }
            }
            catch (Exception e)
            {
                // If Start threw, the process never ran: the file counts as one the optimiser
                // failed to launch for.
                _processError = true;
                NXLogger.LogDebug(String.Format("Error in NXPVideoOptimizer: {0}", e.Message));
                return (long)FileCounterGroups.Groups.FailedToLaunchOptimiserProcess;
            }

            // Check if there's an error
            var violation = "";
            var errorLines = new System.IO.StringReader(errors.Result);
            // Any stderr line marks the run as an error.
            while ((violation = errorLines.ReadLine()) != null)
            {
                _processError = true;
                // _errorOutput and _processError are reset for each file.
                _errorOutput += "\r\n" + violation;
            }

            if (_processError)
            {
                NXLogger.LogDebug(String.Format("Error in NXPVideoOptimizer: {0}", _errorOutput));
            }

            NXLogger.LogDebug(String.Format("NXPVideoOptimizer exit code: {0}", _process.ExitCode));

            // Counter groups come from the exit code alone; stderr only affects logging.
            return MapExitCodesToFileCounterGroups(_process.ExitCode);
        }

        private long MapExitCodesToFileCounterGroups(int exitCode)
        {
            return FileCounterGroups.MapExitCodesToFileCounterGroups(exitCode);
        }
    }
}

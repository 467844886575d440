// Stand-in for the optimiser program that VideoShared.ProcessVideo and VideoFileFilter start; ffprobe and
// ffmpeg do the work. Usage: "<file>" [--filteronly] [--numThreads=N] [--overwrite] [--includeReadOnlyFiles]
// (--gui, --nodebug and --disableStrictFiltering are accepted and ignored). Exit codes are those that
// FileCounterGroups.MapExitCodesToFileCounterGroups reads. While encoding it writes "progress:<percent>"
// lines and reads one reply line after each ("x" cancels); "outfile:<path>" comes before the last one.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Optimizer
{
    static class Program
    {
        const int Success = 0, InvalidArguments = 200, CannotReduce = 205, GeneralFailure = 206, UserCancelled = 207,
            UnsupportedVideoStreamCount = 210, FailedParsingContainer = 219, FileNotFound = 221, FileIsReadOnly = 225;

        static readonly StreamWriter Out = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true };

        static int Main(string[] args)
        {
            string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                string[] paths = args.Where(a => !a.StartsWith("--")).ToArray();
                string threads = args.FirstOrDefault(a => a.StartsWith("--numThreads="))?.Substring(13) ?? "0";
                if (paths.Length != 1 || !int.TryParse(threads, out _))
                    return InvalidArguments;
                string input = Path.GetFullPath(paths[0]);
                if (!File.Exists(input))
                    return FileNotFound;
                if (args.Contains("--filteronly"))
                    return Probe(input, out _);
                FileAttributes attributes = File.GetAttributes(input);
                bool readOnly = attributes.HasFlag(FileAttributes.ReadOnly);
                if (readOnly && !args.Contains("--includeReadOnlyFiles"))
                    return FileIsReadOnly;
                int probed = Probe(input, out double duration);
                if (probed != Success)
                    return probed;
                temp += Path.GetExtension(input);
                int encoded = Encode(input, temp, threads, duration);
                if (encoded != Success)
                    return encoded;
                if (new FileInfo(temp).Length >= new FileInfo(input).Length)
                    return CannotReduce;
                bool overwrite = args.Contains("--overwrite");
                string output = overwrite ? input : Path.Combine(Path.GetDirectoryName(input), Path.GetFileNameWithoutExtension(input) + ".optimized" + Path.GetExtension(input));
                Out.WriteLine("outfile:" + output);
                if (Progress(100))
                    return UserCancelled;
                if (!overwrite)
                {
                    File.Move(temp, output);
                    return Success;
                }
                if (readOnly)
                    File.SetAttributes(input, attributes & ~FileAttributes.ReadOnly);
                File.Copy(temp, input, true);
                if (readOnly)
                    File.SetAttributes(input, attributes);
                return Success;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return GeneralFailure;
            }
            finally
            {
                File.Delete(temp);
            }
        }

        /// <summary>
        /// Reads the duration in seconds; a file ffprobe can't read or one without a video stream
        /// gives the matching exit code.
        /// </summary>
        static int Probe(string input, out double duration)
        {
            duration = 0;
            Process ffprobe = Run("ffprobe", "-v error -show_entries format=duration:stream=codec_type -of default=nw=1 " + Quote(input));
            string[] lines = ffprobe.StandardOutput.ReadToEnd().Split('\n');
            ffprobe.WaitForExit();
            if (ffprobe.ExitCode != 0)
                return FailedParsingContainer;
            if (!lines.Contains("codec_type=video"))
                return UnsupportedVideoStreamCount;
            string seconds = lines.FirstOrDefault(l => l.StartsWith("duration="))?.Substring(9);
            double.TryParse(seconds, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out duration);
            return Success;
        }

        /// <summary>
        /// Re-encodes the video with x264 (audio copied), reporting each ffmpeg progress block. ffmpeg's
        /// errors are read on a thread of this program's own: read with BeginErrorReadLine, Mono
        /// sometimes took most of a minute to end the program.
        /// </summary>
        static int Encode(string input, string output, string threads, double duration)
        {
            Process ffmpeg = Run("ffmpeg", "-nostdin -y -v error -nostats -i " + Quote(input) + " -threads " + threads
                + " -c:v libx264 -preset veryfast -crf 28 -c:a copy -progress pipe:1 " + Quote(output));
            string lastError = null;
            var errorReader = new Thread(() => { string text; while ((text = ffmpeg.StandardError.ReadLine()) != null) lastError = text; }) { IsBackground = true };
            errorReader.Start();
            double microseconds = 0;
            string line;
            while ((line = ffmpeg.StandardOutput.ReadLine()) != null)
            {
                if (line.StartsWith("out_time_us="))
                    double.TryParse(line.Substring(12), out microseconds);
                else if (line == "progress=continue" && Progress(duration > 0 ? (int)Math.Min(99, microseconds / 1e4 / duration) : 0))
                {
                    ffmpeg.Kill();
                    ffmpeg.WaitForExit();
                    return UserCancelled;
                }
            }
            ffmpeg.WaitForExit();
            if (ffmpeg.ExitCode == 0)
                return Success;
            // Only the last line, which says why.
            errorReader.Join();
            Console.Error.WriteLine(lastError);
            return GeneralFailure;
        }

        /// <summary>
        /// Writes a progress line and reads the reply; true when the reply asks to cancel.
        /// </summary>
        static bool Progress(int percent)
        {
            Out.WriteLine("progress:" + percent);
            return Console.ReadLine()?.Trim() == "x";
        }

        static Process Run(string program, string arguments)
        {
            return Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = program == "ffmpeg" });
        }

        /// <summary>
        /// Quotes an argument for Mono's splitting of a command line.
        /// </summary>
        static string Quote(string argument)
        {
            return "\"" + argument.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}

/*
 * Test helpers for MSBuild tasks. RecordingBuildEngine receives what a task logs and keeps errors,
 * warnings and message texts for later checks. Places works out the solution folder once, when the
 * class is first used, by walking up from the test output, and derives the cobra folder from it.
 * It also makes fresh temporary folders and runs programs, capturing their output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Build.Framework;

namespace CobraBuildTask.Tests
{
    /// The build engine that the tasks log to, as MSBuild's does; it keeps what they log.
    class RecordingBuildEngine : IBuildEngine
    {
        /// <summary>
        /// The whole event is kept, with its code, file and line, while messages keep only their
        /// text.
        /// </summary>
        public readonly List<BuildErrorEventArgs> Errors = new List<BuildErrorEventArgs>();
        public readonly List<BuildWarningEventArgs> Warnings = new List<BuildWarningEventArgs>();
        public readonly List<string> Messages = new List<string>();

        public void LogErrorEvent(BuildErrorEventArgs e) { Errors.Add(e); }
        public void LogWarningEvent(BuildWarningEventArgs e) { Warnings.Add(e); }
        public void LogMessageEvent(BuildMessageEventArgs e) { Messages.Add(e.Message); }
        /// <summary>
        /// Custom events are dropped.
        /// </summary>
        public void LogCustomEvent(CustomBuildEventArgs e) { }
        /// <summary>
        /// Building other projects is not supported here, so this always reports failure.
        /// </summary>
        public bool BuildProjectFile(string projectFileName, string[] targetNames, System.Collections.IDictionary globalProperties, System.Collections.IDictionary targetOutputs) { return false; }
        public bool ContinueOnError { get { return false; } }
        public int LineNumberOfTaskNode { get { return 0; } }
        public int ColumnNumberOfTaskNode { get { return 0; } }
        public string ProjectFileOfTaskNode { get { return "test.cobraproj"; } }
    }

    static class Places
    {
        /// The folder of the solution, above the tests' build output.
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        /// The cobra stand-in's folder: cobra.exe beside Cobra.Lang.dll, as in a Cobra install.
        public static readonly string CobraFolder = Path.Combine(Root, "stubs", "cobra", "bin");

        static string FindRoot(string folder)
        {
            // This walks up one folder per call; the trailing separator is trimmed because
            // GetDirectoryName of "/a/b/" gives "/a/b". For example, "/src/tests/bin/" becomes
            // "/src/tests", then "/src". If no ancestor holds "stubs", Path.Combine gets null and
            // throws.
            return Directory.Exists(Path.Combine(folder, "stubs")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar)));
        }

        public static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call gets its own
            // folder. Nothing here deletes it.
            string folder = Path.Combine(Path.GetTempPath(), "cobra-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// Runs a program to its end; gives its exit code and all that it printed.
        public static int Run(string program, string arguments, out string output)
        {
            var startInfo = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
            using (Process process = Process.Start(startInfo))
            {
                // A program that reads input gets end-of-file instead of waiting forever.
                process.StandardInput.Close();
                // Standard error is read in the background while standard output is read, so
                // neither pipe can fill and stall the program. Error text is appended after all
                // normal output, not interleaved with it.
                var error = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd() + error.Result;
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}

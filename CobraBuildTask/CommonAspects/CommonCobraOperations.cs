using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using CobraBuildTask.CommonAspects.CobraAssemblyArgsConstants;
using CobraBuildTask.CommonAspects.CobraCompilerConstantArguments;
using CobraBuildTask.CommonAspects.CompilerArgumentsEnums;

namespace CobraBuildTask.CommonAspects
{
    /// <summary>
    /// The base of the tasks that call the cobra compiler. It holds the parameters
    /// that MSBuild hands to them, builds the parts of the compiler's command line,
    /// and reads what the compiler answers into the build log.
    /// </summary>
    public abstract class CommonCobraOperations : Task
    {
        #region Constants
        /// <summary>
        /// Serves both as separator and as the value of an absent part, so joined command lines
        /// keep their spacing.
        /// </summary>
        public const string SINGLE_SPACE = " ";
        public static readonly string ONE_NEW_LINE = Environment.NewLine;
        public static readonly string TWO_NEW_LINES = ONE_NEW_LINE + ONE_NEW_LINE;
        public static readonly string FOUR_NEW_LINES = TWO_NEW_LINES + TWO_NEW_LINES;
        public const string BEGIN_QUOTE = "\"";
        public const string END_QUOTE = "\"";

        // cobra's error and warning lines: "<file>(<line>,<column>): error: <message>"; line and column may be absent
        private static readonly Regex ERROR_OR_WARNING_LINE = new Regex(@"^(?<FileName>.*?)(\((?<LineNumber>\d+)(,(?<ColumnNumber>\d+))?\))?:\s*(?<Kind>error|warning):\s*(?<Message>.*)$");
        #endregion

        #region State
        protected CobraCompiler compiler = new CobraCompiler();

        /// Gives us the ability to kill the process forcibly passed as reference.
        protected Process CobraExeProcess;

        /// <summary>
        /// Set by the catch blocks of the tasks. Execute fails the build when it is true.
        /// </summary>
        protected bool ERROR_OCCURED_WHILE_COMPILING;
        #endregion

        #region Task parameters
        public ITaskItem[] Sources { get; set; }
        public ITaskItem[] References { get; set; }
        public ITaskItem[] EmbeddAsResources_prop { get; set; }
        public ITaskItem[] NoneActionFiles_prop { get; set; }
        public ITaskItem[] ContentActionFiles_prop { get; set; }
        public ITaskItem[] FoldersInProject_prop { get; set; }
        public ITaskItem ExeOrDll_prop { get; set; }
        public ITaskItem OutputPath_prop { get; set; }
        public ITaskItem OptimizeOrNot_prop { get; set; }
        public ITaskItem PlatformTarget_prop { get; set; }
        public ITaskItem RootNamespace_prop { get; set; }
        public ITaskItem AssemblyNameForThisApp_prop { get; set; }
        public ITaskItem ExtraReferenceAssemblyPaths_prop { get; set; }
        public ITaskItem DebugSymbolsRequired_prop { get; set; }
        public ITaskItem DebugType_prop { get; set; }
        public string MainFile { get; set; }
        // the folder of cobra.exe
        public string CobraCompilerPath_prop { get; set; }
        public string CobraCompilerCommamdLineArguments_prop { get; set; }
        public string TargetType { get; set; }
        public string AdditionalRefPathsToLookIn_prop { get; set; }
        /// <summary>
        /// Set to true by ParseResultStringAfterCompilation on any error line.
        /// </summary>
        public bool CobraCompilerPrducedError_prop { get; set; }
        public IndependentCommandsForCompiler PrimaryCommandForCobraCompiler_prop { get; set; }
        #endregion

        #region Compiler call and answer
        public abstract string CreateStringForPassingToCompiler();

        protected string FullPathOfCobraCompiler()
        {
            // CobraCompilerPath_prop is a folder. A null folder makes Path.Combine throw.
            return Path.Combine(CobraCompilerPath_prop, "cobra.exe");
        }

        /// <summary>
        /// Logs cobra's error and warning lines with the file, line and column they name,
        /// and its other lines as messages.
        /// </summary>
        protected virtual void ParseResultStringAfterCompilation(string StringToParse)
        {
            // Splitting on both '\r' and '\n' with empty entries removed means CRLF output yields
            // no blank lines. Null output is treated as empty.
            foreach (string line in (StringToParse ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Match errorOrWarning = ERROR_OR_WARNING_LINE.Match(line.Trim());
                if (!errorOrWarning.Success)
                {
                    // Whitespace-only lines survive the split and are dropped here.
                    if (line.Trim().Length > 0)
                        Log.LogMessage(MessageImportance.High, line);
                    continue;
                }
                string file = errorOrWarning.Groups[FileLineColumn.FileName.ToString()].Value.Trim();
                int lineNumber, columnNumber;
                // An absent line or column group fails to parse and leaves 0.
                int.TryParse(errorOrWarning.Groups[FileLineColumn.LineNumber.ToString()].Value, out lineNumber);
                int.TryParse(errorOrWarning.Groups[FileLineColumn.ColumnNumber.ToString()].Value, out columnNumber);
                string message = errorOrWarning.Groups["Message"].Value;
                // The regex is case-sensitive, so only lower-case "error" or "warning" lines reach
                // this point.
                if (errorOrWarning.Groups["Kind"].Value == "error")
                {
                    Log.LogError(null, null, null, file, lineNumber, columnNumber, 0, 0, message);
                    CobraCompilerPrducedError_prop = true;
                }
                else
                {
                    Log.LogWarning(null, null, null, file, lineNumber, columnNumber, 0, 0, message);
                }
            }
        }
        #endregion

        #region Static helpers
        /// <summary>
        /// The reference is cleared, so a second call returns at once.
        /// </summary>
        public static void ShutDownProcess(ref Process ProcessToShutDown)
        {
            if (ProcessToShutDown == null)
                return;
            if (!ProcessToShutDown.HasExited)
                ProcessToShutDown.Kill();
            ProcessToShutDown.Dispose();
            ProcessToShutDown = null;
        }

        public static bool OpenOrCreateFile(ref FileStream StreamOfFile, string FullPathOfFile)
        {
            try
            {
                // OpenOrCreate keeps any existing content.
                StreamOfFile = new FileStream(FullPathOfFile, FileMode.OpenOrCreate);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The reference is nulled even when it was already null.
        /// </summary>
        public static void ShutDownStream(ref FileStream StreamToShutDown)
        {
            if (StreamToShutDown != null)
                StreamToShutDown.Close();
            StreamToShutDown = null;
        }

        /// <summary>
        /// Gives the -lib: options for the assembly folders of .NET 3.0, 3.5 and 4 that
        /// ToolLocationHelper finds, and a single space for each one that is not on this machine.
        /// </summary>
        public static void ResolvePathsFor_ReferenceAssemblies_OfDifferentFrameworks(out string Version30_References,
            out string Version35_References, out string Version40_References)
        {
            Version30_References = LibraryDirectoryOptionFor(TargetDotNetFrameworkVersionExtended_Enum.Version30);
            Version35_References = LibraryDirectoryOptionFor(TargetDotNetFrameworkVersionExtended_Enum.Version35);
            Version40_References = LibraryDirectoryOptionFor(TargetDotNetFrameworkVersionExtended_Enum.Version40);
        }

        private static string LibraryDirectoryOptionFor(TargetDotNetFrameworkVersionExtended_Enum Version)
        {
            // The cast keeps the underlying number. Each member of the extended enum must share
            // its value with the matching TargetDotNetFrameworkVersion member.
            string folder = ToolLocationHelper.GetPathToDotNetFramework((TargetDotNetFrameworkVersion)Version);
            // A null or missing folder gives a single space.
            return Directory.Exists(folder) ? LibraryDirectoryOption(folder) : SINGLE_SPACE;
        }

        private static string LibraryDirectoryOption(string Folder)
        {
            // e.g. " -lib:\"C:\Libs\"". The quotes keep folders with spaces as one argument.
            return SINGLE_SPACE + CobraCompilerSwitches.LIBRARY_DIRECTORY + BEGIN_QUOTE + Folder + END_QUOTE;
        }

        public static bool IsThisAssemblyBuiltUsingDotNet4(string FullPathOfAssembly)
        {
            try
            {
                // e.g. "v4.0.30319" gives true and "v2.0.50727" gives false. Any load failure
                // gives false.
                return Assembly.ReflectionOnlyLoadFrom(FullPathOfAssembly).ImageRuntimeVersion.StartsWith("v4");
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Files
        protected bool WriteStringToFile(string FileToWriteTo, string StringToWrite)
        {
            try
            {
                // Creates the file when needed. Failures are logged as warnings, not errors, so
                // the build still passes.
                File.AppendAllText(FileToWriteTo, StringToWrite);
                return true;
            }
            catch (Exception ex)
            {
                Log.LogWarningFromException(ex);
                return false;
            }
        }

        protected void ShowFileInNotepad(string FileToShow, bool WaitForNotepadToClose)
        {
            try
            {
                // The quotes keep paths with spaces as one argument. Only a Win32Exception, such
                // as Notepad not being found, is caught.
                using (Process notepad = Process.Start(new ProcessStartInfo("notepad", BEGIN_QUOTE + FileToShow + END_QUOTE) { UseShellExecute = false }))
                {
                    if (WaitForNotepadToClose)
                        notepad.WaitForExit();
                }
            }
            catch (Win32Exception ex)
            {
                Log.LogWarning("Notepad could not show {0}: {1}", FileToShow, ex.Message);
            }
        }

        protected void TakeActionForFilesWithNoneOption(ITaskItem[] NoneFiles)
        {
            CopyToOutputFolder(NoneFiles);
        }

        protected void TakeActionOnContentFiles(ITaskItem[] ContentFiles)
        {
            CopyToOutputFolder(ContentFiles);
        }

        /// Copies the files whose CopyToOutputDirectory is Always, or PreserveNewest when the source is newer.
        private void CopyToOutputFolder(ITaskItem[] Files)
        {
            // A null array copies nothing.
            foreach (ITaskItem file in Files ?? new ITaskItem[0])
            {
                CopyToOutputDirectoryOptions option;
                // Missing or unrecognised metadata leaves the option at Never, its first member,
                // so the file is not copied.
                Enum.TryParse(file.GetMetadata("CopyToOutputDirectory"), true, out option);
                string source = file.GetMetadata("FullPath");
                // A rooted item lands directly in the output folder. A relative one keeps its
                // folders, e.g. Data\a.txt goes to <out>\Data\a.txt.
                string destination = Path.Combine(OutputFolder(), Path.IsPathRooted(file.ItemSpec) ? Path.GetFileName(file.ItemSpec) : file.ItemSpec);
                // a file that is not there yet has the oldest write time
                if (option == CopyToOutputDirectoryOptions.Always
                    || (option == CopyToOutputDirectoryOptions.PreserveNewest && File.GetLastWriteTimeUtc(source) > File.GetLastWriteTimeUtc(destination)))
                {
                    // Needed for relative items whose subfolders do not exist yet.
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Copy(source, destination, true);
                }
            }
        }

        /// Hands each resource to cobra's native compiler, after the user's extra arguments.
        protected void TakeActionResourcesToEmbed(ITaskItem[] ResourcesToEmbed)
        {
            foreach (ITaskItem resource in ResourcesToEmbed ?? new ITaskItem[0])
            {
                // Each resource adds e.g. " -native-compiler-args:\"/resource:C:\R\a.resources\""
                // to the end of the user's arguments.
                CobraCompilerCommamdLineArguments_prop += SINGLE_SPACE + CobraCompilerSwitches.NATIVE_COMPILER_ARGS
                    + BEGIN_QUOTE + CobraCompilerSwitches.RESOURCE + resource.GetMetadata("FullPath") + END_QUOTE;
            }
        }
        #endregion

        #region Parts of the compiler's command line
        /// <returns>e.g ' "C:\MyHelloProg\Program.cobra" "C:\MyHelloProg\Other.cobra"', null when there are none</returns>
        protected string GetSourceFiles_InAString(ITaskItem[] SourceFiles)
        {
            if (SourceFiles == null || SourceFiles.Length == 0)
                return null;
            return string.Concat(SourceFiles.Select(source => SINGLE_SPACE + BEGIN_QUOTE + source.GetMetadata("FullPath") + END_QUOTE));
        }

        /// <returns>e.g ' -r:"C:\A\L.dll" -r:"System.Xml"', null when there are none</returns>
        protected string GetReferencesToMake_AsString(ITaskItem[] ReferencesToMake)
        {
            if (ReferencesToMake == null || ReferencesToMake.Length == 0)
                return null;
            // HintPath wins over ItemSpec. A reference with no HintPath, such as System.Xml, gives
            // ' -r:"System.Xml"'.
            return string.Concat(ReferencesToMake.Select(reference => SINGLE_SPACE + CobraCompilerSwitches.REFERENCE + BEGIN_QUOTE
                + (string.IsNullOrEmpty(reference.GetMetadata("HintPath")) ? reference.ItemSpec : reference.GetMetadata("HintPath")) + END_QUOTE));
        }

        private string OutputFolder()
        {
            // The FullPath metadata gives the absolute form of the path. A null OutputPath_prop
            // throws.
            return OutputPath_prop.GetMetadata("FullPath");
        }

        /// <returns>e.g '-out:"C:\MyHelloProg\bin\Debug\Hello.exe"'</returns>
        protected string SetOutputPathAndNameForAssembly()
        {
            // Only "lib" gives .dll. "exe" and "winexe" both give .exe.
            string extension = CobraTargetType() == CobraAssemblyArgs.TARGET_LIB ? CobraAssemblyArgs.DLL_EXTENSION : CobraAssemblyArgs.EXE_EXTENSION;
            return CobraCompilerSwitches.OUT + BEGIN_QUOTE + Path.Combine(OutputFolder(), AssemblyNameForThisApp_prop.ItemSpec.Trim() + extension) + END_QUOTE;
        }

        protected void CreateAssemblyOutputFolders()
        {
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(OutputFolder());
        }

        protected void SetTargetTypeForAssembly()
        {
            TargetType = CobraTargetType();
        }

        /// cobra's -t: value for MSBuild's OutputType: Exe, WinExe or Library
        private string CobraTargetType()
        {
            // Case is ignored, and surrounding spaces are trimmed. Null or any other value gives
            // exe.
            switch (ExeOrDll_prop == null ? string.Empty : ExeOrDll_prop.ItemSpec.Trim().ToLowerInvariant())
            {
                case "library":
                    return CobraAssemblyArgs.TARGET_LIB;
                case "winexe":
                    return CobraAssemblyArgs.TARGET_WINEXE;
                default:
                    return CobraAssemblyArgs.TARGET_EXE;
            }
        }

        /// OptimiseArgument gets " -optimize:1" when the assembly is to be optimised; OtherArgument keeps what it holds.
        protected void CreateCompilerArgument_WhenAssemblyNeedsTo_Optimise(ref string OptimiseArgument, ref string OtherArgument)
        {
            if (IsTrue(OptimizeOrNot_prop))
                OptimiseArgument = SINGLE_SPACE + CobraCompilerSwitches.OPTIMIZE;
        }

        /// DebugArgument gets " -debug:auto" (or the DebugType given) when debug symbols are required; OtherArgument keeps what it holds.
        protected void CreateCompilerArgument_WhenNeedsToDebug(ref string DebugArgument, ref string OtherArgument)
        {
            if (IsTrue(DebugSymbolsRequired_prop))
                DebugArgument = SINGLE_SPACE + CobraCompilerSwitches.DEBUG + (DebugType_prop == null || string.IsNullOrWhiteSpace(DebugType_prop.ItemSpec)
                    ? CobraAssemblyArgs.DEFAULT_DEBUG_TYPE : DebugType_prop.ItemSpec.Trim());
        }

        private static bool IsTrue(ITaskItem Flag)
        {
            bool value;
            // "True" and " true " count as true. "1", "yes" or a null item count as false.
            return Flag != null && bool.TryParse(Flag.ItemSpec.Trim(), out value) && value;
        }

        /// The user's extra arguments for cobra: a ';'-separated list becomes space-separated.
        protected string GetExtraCommandlineArgs_ProvidedByUser_AsString(string ArgumentsGivenByUser)
        {
            // e.g. "-a;-b" becomes "-a -b". Null stays null.
            CobraCompilerCommamdLineArguments_prop = ArgumentsGivenByUser == null ? null : ArgumentsGivenByUser.Replace(';', ' ');
            return CobraCompilerCommamdLineArguments_prop;
        }

        /// <returns>e.g ' -lib:"C:\Libs" -lib:"D:\MoreLibs"' for 'C:\Libs;D:\MoreLibs'</returns>
        protected string GetAdditionalRefAssmPathsGivenByUser_AsString(ITaskItem FoldersGivenByUser)
        {
            // Empty entries are dropped, so "C:\Libs;;D:\More" gives two -lib: options. Null gives
            // an empty string.
            AdditionalRefPathsToLookIn_prop = FoldersGivenByUser == null ? string.Empty : string.Concat(FoldersGivenByUser.ItemSpec
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(folder => LibraryDirectoryOption(folder.Trim())));
            return AdditionalRefPathsToLookIn_prop;
        }
        #endregion
    }
}

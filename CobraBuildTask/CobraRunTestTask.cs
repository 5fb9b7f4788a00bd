using System;
using System.Linq;
using CobraBuildTask.CommonAspects;
using Microsoft.Build.Utilities;
using System.IO;
using CobraBuildTask.CommonAspects.CobraAssemblyArgsConstants;
using CobraBuildTask.CommonAspects.CobraCompilerConstantArguments;
using CobraBuildTask.CommonAspects.CompilerArgumentsEnums;
using Cobra.Lang;
using System.Windows.Forms;

namespace CobraBuildTask
{
    /// <summary>
    /// This class is for acheiving the '-test' command for the cobra compiler
    /// i.e. Cobra.exe -test YOUR_COBRA_FILE
    /// </summary>
    public class CobraRunTestTask : CobraBuildTask.CommonAspects.CommonCobraOperations
    {
        /// <summary>
        /// This overriden method is called by the MSBUILD Task execution engine to do a '-test' of your cobra file
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Set before the command line is built, so the shared base sees this run as a test
            // run.
            PrimaryCommandForCobraCompiler_prop = IndependentCommandsForCompiler.TEST;
            bool ReturnValue_ = true;
            string stringToTransferToCompiler = SINGLE_SPACE;
            string stringReturnedAfterCompilation = SINGLE_SPACE; // TO CONTAIN THE RESULT RETURNED BY THE COBRA COMPILER AFTER COMPILATION
            try
            {
                this.compiler.CobraCompilerPath_prop = CobraCompilerPath_prop; // COMPILER CLASS NEEDS COBRA'S PATH TOO. SO SETTING IT.
                string strCommands = CreateStringForPassingToCompiler();

                if (strCommands != null)
                {
                    Log.LogWarning("CommandLine Passed To Cobra Compiler:  " + String.Concat(TWO_NEW_LINES, strCommands, TWO_NEW_LINES), null);
                    stringToTransferToCompiler = strCommands;
                }
                else
                {
                    stringToTransferToCompiler = SINGLE_SPACE;
                }

                string fullPathToCobraCompiler = FullPathOfCobraCompiler(); // THIS INCLUDES THE FILE NAME 'Cobra.exe' TOO
                // The started process comes back through CobraExeProcess so that the finally block
                // can kill and dispose it even when parsing or showing the results throws.
                stringReturnedAfterCompilation = CobraCore.RunCobraExe(fullPathToCobraCompiler, stringToTransferToCompiler, out CobraExeProcess);

                // This must run before the check below, because it is what sets
                // CobraCompilerPrducedError_prop when any line of the output is an error.
                ParseResultStringAfterCompilation(stringReturnedAfterCompilation);

                // SINCE WE WANT AN OUTPUT FILE TO SHOW THE TEST RESULTS
                ShowTestResultsInNotepad(stringReturnedAfterCompilation);

                if (CobraCompilerPrducedError_prop)
                {
                    ReturnValue_ = false; // IF THE OUTPUT STRING CONTAINS AN ERROR PRODUCED BY COBRA COMPILER.
                }

            }
            catch (Exception ex)
            {
                this.ERROR_OCCURED_WHILE_COMPILING = true;

                string message = !String.IsNullOrWhiteSpace(ex.ToString()) ? ex.ToString() : SINGLE_SPACE;

                Log.LogError(message, null);
                ReturnValue_ = false;
            }
            finally
            {
                // This runs on success and on failure. ShutDownProcess kills the process only if
                // it is still running, then clears the field.
                CobraBuildTask.CommonAspects.CommonCobraOperations.ShutDownProcess(ref CobraExeProcess);
            }

            // CreateStringForPassingToCompiler logs its own exceptions and returns normally,
            // setting only this flag. This check is what turns that case into a failed build.
            if (ERROR_OCCURED_WHILE_COMPILING)
            {
                ReturnValue_ = false;
                return ReturnValue_;
            }

            return ReturnValue_;
        }

        /// <summary>
        /// This method required by Task generates the complete arguments string that will be passed to Cobra's Compile
        /// </summary>
        /// <returns>e.g ' -test  "-t:app" -r:"C:\A1\A1.dll;D:\A2\A2.dll" D:\DefaultDLLName.exe ClassContainingCode.cobra'</returns>
        public override string CreateStringForPassingToCompiler()
        {
            // These steps copy files and append resource switches before anything else. They sit
            // outside the try below, so their exceptions reach the catch in Execute.
            TakeActionForFilesWithNoneOption(NoneActionFiles_prop);
            TakeActionOnContentFiles(ContentActionFiles_prop);
            TakeActionResourcesToEmbed(EmbeddAsResources_prop);

            string OutPutPathAndNameToProvide = null;

            string strSourceFiles = GetSourceFiles_InAString(this.Sources);
            string strReferencesToMake = GetReferencesToMake_AsString(this.References);
            string arguments = SINGLE_SPACE;
            string strReferencePathCobra35 = SINGLE_SPACE;
            string strReferencePathCobra35Client = SINGLE_SPACE;
            string strReferencePathCobra40 = SINGLE_SPACE;

            // The three outs get the -lib: options for .NET 3.0, 3.5 and 4, in that order. Each is
            // a single space when that framework folder is not on the machine.
            CommonCobraOperations.ResolvePathsFor_ReferenceAssemblies_OfDifferentFrameworks(out strReferencePathCobra35,
                out strReferencePathCobra35Client, out strReferencePathCobra40);

            // The .NET 4 folder is dropped unless cobra.exe itself reports a v4 runtime. A
            // cobra.exe that cannot be loaded also counts as not v4.
            if (!(CommonCobraOperations.IsThisAssemblyBuiltUsingDotNet4(this.FullPathOfCobraCompiler())))
            {
                /// NO NEED OF THIS PATH  
                strReferencePathCobra40 = SINGLE_SPACE;
            }

            try
            {
                // Any exception from here on leaves arguments as a single space and sets
                // ERROR_OCCURED_WHILE_COMPILING. For example, OutputPath_prop being null causes
                // this.
                OutPutPathAndNameToProvide = SetOutputPathAndNameForAssembly();

                CreateAssemblyOutputFolders();

                SetTargetTypeForAssembly(); // TO EITHER 'APP', 'LIBRARY', 'WINEXE'

                string strOptimise_cobraArg = SINGLE_SPACE;  // THIS STRING WILL CONTAIN " -optimize:1" COMPILER ARG
                string strOptimise_cobraValue = SINGLE_SPACE;

                string strEnableDebugInfo_cobraArg = SINGLE_SPACE;
                string strDebugInfo_cobraValue = SINGLE_SPACE; // THIS STRING WILL CONTAIN " -debug:auto" COMPILER ARG

                CreateCompilerArgument_WhenAssemblyNeedsTo_Optimise(ref strOptimise_cobraArg, ref strOptimise_cobraValue);
                CreateCompilerArgument_WhenNeedsToDebug(ref strEnableDebugInfo_cobraArg, ref strDebugInfo_cobraValue);

                // This rewrites the property in place, so the resource switches appended at the
                // top also go through the ';'-to-space replacement. The concatenation below reads
                // the property, not the return value.
                this.GetExtraCommandlineArgs_ProvidedByUser_AsString(this.CobraCompilerCommamdLineArguments_prop);
                // Sets AdditionalRefPathsToLookIn_prop. It must run before the concatenation that
                // reads it.
                this.GetAdditionalRefAssmPathsGivenByUser_AsString(this.ExtraReferenceAssemblyPaths_prop);

                string strCommand = "-test";

                // WITH THE FOLLOWING "-r: DLLNAME1;..." AS ARGS ASISGN THE DLLS FOR THE APPLICATION
                /// NOW WE HAVE PUT A (SP) "blak space" BEFORE EACH OF THE FILENAME FOR EACH FILE UNDER 'SOURCES' NODE

                arguments = String.Concat(SINGLE_SPACE, strCommand, SINGLE_SPACE, SINGLE_SPACE,
                    BEGIN_QUOTE + "-t:" + TargetType + END_QUOTE, SINGLE_SPACE,
                    this.AdditionalRefPathsToLookIn_prop, SINGLE_SPACE,
                    strReferencePathCobra35, SINGLE_SPACE,
                    strReferencePathCobra35Client, SINGLE_SPACE,
                    strReferencePathCobra40,
                    (strReferencesToMake != null ? strReferencesToMake : SINGLE_SPACE), SINGLE_SPACE,
                    (this.CobraCompilerCommamdLineArguments_prop != null ? this.CobraCompilerCommamdLineArguments_prop : SINGLE_SPACE),

                    SINGLE_SPACE,
                    
                    OutPutPathAndNameToProvide, SINGLE_SPACE,

                    (strSourceFiles != null ? strSourceFiles : SINGLE_SPACE),/// WE WANT A 'PLACE-HOLDER' TO MAINTAIN PROPER FORMAT. WE DO THIS USING BLANK SPACE("")

                    SINGLE_SPACE
                    );

            }
            catch (Exception ex)
            {
                // The error is logged but not rethrown. Execute's final check makes the build
                // fail.
                this.ERROR_OCCURED_WHILE_COMPILING = true;

                string message = !String.IsNullOrWhiteSpace(ex.ToString()) ? ex.ToString() : SINGLE_SPACE;
                this.Log.LogError(CommonCobraOperations.ONE_NEW_LINE + message, null);
            }

            return arguments;
        }

        protected override void ParseResultStringAfterCompilation(string StringToParse)
        {
            base.ParseResultStringAfterCompilation(StringToParse);
        }

        /// <summary>
        /// This creates the file that will contain the test results.
        /// </summary>
        /// <param name="FullPathOfFileToCreate">The full path of the file(including the filename at the end) that u want to create</param>
        /// <returns>True if file creation was successful</returns>
        private bool CreateFileToShowTestResults(ref FileStream fs_, string FullPathOfFileToCreate)
        {
            // Gives false on any exception, and fs_ then keeps what it held.
            return CommonCobraOperations.OpenOrCreateFile(ref fs_, FullPathOfFileToCreate);
        }

        /// <summary>
        /// This method writes the string which it got after launchin giving the '-test' command to Cobra Compiler.
        /// </summary>
        /// <param name="StringToWrite_">The string to write to file</param>
        /// <returns></returns>
        private bool WriteTestResultsToFile(string FileToWriteTo_, string StringToWrite_)
        {
            // Empty or whitespace-only output writes nothing and returns false, so Notepad is not
            // opened.
            if (String.IsNullOrWhiteSpace(StringToWrite_))
            {
                return false;
            }

            string str = 
                "===============";

            // The block is time of day only, e.g. four new lines, then "===============New Test
            // 14:03:07.1234567===============", then two new lines. It follows the results of each
            // run.
            string strtime = String.Format("{0}{1}New Test {2}{3}{4}", FOUR_NEW_LINES, str, DateTime.Now.TimeOfDay, str, TWO_NEW_LINES);
            StringToWrite_ += strtime;

            // Appends, so the file collects the results of every run.
            return WriteStringToFile(FileToWriteTo_, StringToWrite_);
        }

        /// <summary>
        /// This Method Creates File,and writes the Result string to FI;e & Shows in Notepad
        /// </summary>
        /// <param name="ResultToShow">The String To Put Into A File & Show Infornt Of User</param>
        private void ShowTestResultsInNotepad(string ResultToShow)
        {
            ShowTestResultsInNotepad(null, ResultToShow_: ResultToShow);
        }

        /// <summary>
        /// This Method Creates File,and writes the Result string to FI;e & Shows in Notepad
        /// </summary>
        /// <param name="FileToStoreResultsIn_">The File To Store Results In. Set to null to use the default one</param>
        /// <param name="ResultToShow_">The String To Put Into A File & Show Infornt Of User</param>
        private void ShowTestResultsInNotepad(string FileToStoreResultsIn_, string ResultToShow_)
        {
            FileStream fs_ = null;
            // Always <OutputPath>\<AssemblyName>_Test.txt, e.g. "bin\Debug" and "Hello" give
            // bin\Debug\Hello_Test.txt.
            string FilePathToWriteResultsIn = Path.Combine(this.OutputPath_prop.ItemSpec.Trim(),
                this.AssemblyNameForThisApp_prop.ItemSpec.Trim()
                + "_Test.txt");
            try
            {
                // Open-or-create keeps the earlier results. The stream is closed at once, before
                // the append below opens the file again.
                CreateFileToShowTestResults(ref fs_, FilePathToWriteResultsIn);
            }
            finally
            {
                CommonCobraOperations.ShutDownStream(ref fs_);
            }

            bool WriteresultFlag_ = WriteTestResultsToFile(FilePathToWriteResultsIn, ResultToShow_);

            if (!WriteresultFlag_)
            {
                return;
            }

            /// SHOW THE FILE TO THE USER 
            if (File.Exists(FilePathToWriteResultsIn.Trim()))
            {
                // true blocks until the user closes Notepad.
                base.ShowFileInNotepad(FilePathToWriteResultsIn, true);
            }
        }

    }
}

/*
 * Runs the Cobra compiler as an MSBuild task. Execute gives the configured compiler path to the
 * compiler object and builds the command line with CreateStringForPassingToCompiler. It logs that
 * command line, runs cobra through CobraCore.RunCobraExe and hands the output to
 * ParseResultStringAfterCompilation. The flag ERROR_OCCURED_WHILE_COMPILING links the two methods:
 * argument building catches its own exceptions and only sets the flag, so Execute checks it after
 * the run. The process started by the run is kept in CobraExeProcess and shut down in a finally
 * block whatever the outcome.
 */
using System;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using CobraBuildTask;
using CobraBuildTask.CommonAspects;
using Cobra.Lang;

namespace CobraBuildTask
{
    /// <summary>
    /// This Task is responsible for calling the cobra 
    /// compiler with the given Commandline arguments Or 
    /// with the default commandline agruments.The Default
    /// commandline arguments are what the cobra compiler 
    /// truns upon taking into account the .netframework version
    /// present.
    /// There are various other arguments.Every Argument of these 
    /// properties are available for the user to modify.There also 
    /// exists many aspects like the User defining some set of options 
    /// in the project file.
    /// </summary>
   public class CobraMainBuildTask:CobraBuildTask.CommonAspects.CommonCobraOperations
    {
         
        #region Actual Compilation
        public override bool Execute()
        {
            bool FinalResult = true;
            
            string ArgumentStringForCompiler =SINGLE_SPACE;
            string CobraCompilerReturnResult = SINGLE_SPACE;
            try
            {
                // Copied first so the compiler object holds the same path that was given to this
                // task.
                compiler.CobraCompilerPath_prop = CobraCompilerPath_prop;
               
                
                string responseFromCreatingCompilerString = CreateStringForPassingToCompiler();
                
                // A null argument string falls back to a single space, so RunCobraExe always
                // receives a non-null argument string.
                if (responseFromCreatingCompilerString != null)
                {
              
                   // Logging at warning level shows the full command line even at normal build
                   // verbosity.
                   Log.LogWarning("CommandLine Passed To Cobra Compiler:  "+TWO_NEW_LINES+ responseFromCreatingCompilerString+TWO_NEW_LINES);
                    
                    ArgumentStringForCompiler = responseFromCreatingCompilerString;
                }
                else
                {
                    ArgumentStringForCompiler = SINGLE_SPACE;
                }
              
                
                string FullCobraCompilerPath = FullPathOfCobraCompiler();
               
                //called passing the Complete Cobra Compiler path (including the cobra.exe path) and  the string creation of compiler argumets
                CobraCompilerReturnResult = Cobra.Lang.CobraCore.RunCobraExe(FullCobraCompilerPath, ArgumentStringForCompiler,out CobraExeProcess);
                
                
                //This result is from the compiler
                ParseResultStringAfterCompilation(CobraCompilerReturnResult);
               
                 
               
                // A compiler error reported through CobraCompilerPrducedError_prop fails the task
                // even though no exception was thrown.
                if (CobraCompilerPrducedError_prop)
                    FinalResult = false;
                
                
                
            }
            catch (Exception ex)
            {

                ERROR_OCCURED_WHILE_COMPILING = true;

                // ex.ToString() includes the exception type, message and stack trace, so the whole
                // trace goes into the build log.
                var ExcepMessage = !string.IsNullOrWhiteSpace(ex.ToString()) ? ex.ToString() : SINGLE_SPACE;
                Log.LogError(ExcepMessage);
               
                FinalResult = false;
            }
            finally
            {
                
                
                // Runs on success and on failure alike; passing by ref lets the helper update the
                // CobraExeProcess field itself.
                ShutDownProcess(ref CobraExeProcess); 
            }
            
            

            // The flag can also be set inside CreateStringForPassingToCompiler, whose exceptions
            // never reach the catch above, so this check is what fails the task in that case.
            if (ERROR_OCCURED_WHILE_COMPILING==true)
            {
                FinalResult = false;
                return FinalResult;
            }

            return FinalResult;
        }
        
        #endregion
        
        #region Operations At Class Level
        
        public override string CreateStringForPassingToCompiler()
        {
            
            // NoneActionFiles_prop, ContentActionFiles_prop and EmbeddAsResources_prop are
            // processed first, before any argument text is built.
            TakeActionForFilesWithNoneOption(NoneActionFiles_prop);
            
            TakeActionOnContentFiles(this.ContentActionFiles_prop);
            
            TakeActionResourcesToEmbed(this.EmbeddAsResources_prop);
            

            string OutputResulValue = null;

            string SourceFilesToCompile = GetSourceFiles_InAString(Sources);
           
            string ReferenceStringToPassToCompiler = GetReferencesToMake_AsString(References);

            string ArgumentStringsForCompiler = SINGLE_SPACE;

            string Version11_ReferencesForCobrac = SINGLE_SPACE;
            string Version30_ReferencesForCobrac = SINGLE_SPACE;
            string Version35Or40_ReferencesForCobrac = SINGLE_SPACE;

            // The three out values replace the single-space placeholders declared above.
            ResolvePathsFor_ReferenceAssemblies_OfDifferentFrameworks(out Version11_ReferencesForCobrac,
            out Version30_ReferencesForCobrac,out Version35Or40_ReferencesForCobrac);
           
            //Removing the references for Version35 and Version40 when the cobra compiler
            //is not built against .NET 4.
            if(!IsThisAssemblyBuiltUsingDotNet4(FullPathOfCobraCompiler()))
            {
               Version35Or40_ReferencesForCobrac=SINGLE_SPACE;
            }
            
            try
            {

                // Order matters here: SetTargetTypeForAssembly must run before TargetType is read
                // into the -t: switch below.
                OutputResulValue = SetOutputPathAndNameForAssembly();

                CreateAssemblyOutputFolders();                
               
                SetTargetTypeForAssembly();

               
                string StringForOptimize = SINGLE_SPACE;
               
                string StringFortargetFrameWork = SINGLE_SPACE;
               
                string StringForSettingTheDebugType = SINGLE_SPACE;
               
                string Garbage = SINGLE_SPACE;


                // Each ref string starts as a single space and keeps it when the helper adds
                // nothing. Garbage receives the debug helper's second result and is still placed
                // on the command line.
                CreateCompilerArgument_WhenAssemblyNeedsTo_Optimise(ref StringForOptimize , ref StringFortargetFrameWork);
                CreateCompilerArgument_WhenNeedsToDebug(ref StringForSettingTheDebugType, ref Garbage);
                // These return values are ignored; the command line below reads
                // CobraCompilerCommamdLineArguments_prop and AdditionalRefPathsToLookIn_prop
                // directly.
                GetExtraCommandlineArgs_ProvidedByUser_AsString(CobraCompilerCommamdLineArguments_prop);
                GetAdditionalRefAssmPathsGivenByUser_AsString(this.ExtraReferenceAssemblyPaths_prop);
                
               string Compile ="-compile";
                
                // Arguments are joined in a fixed order: -compile, the quoted -t: target type,
                // then the framework, optimize and debug switches and the extra reference paths.
                // The three framework reference groups, the project references, the user arguments
                // and the output setting follow, with the source files last. Null references, user
                // arguments and sources become single spaces.
                ArgumentStringsForCompiler=
                    SINGLE_SPACE+
                    Compile+SINGLE_SPACE+SINGLE_SPACE+
               
                    
                    BEGIN_QUOTE+"-t:"+TargetType+END_QUOTE+SINGLE_SPACE+
                    
                    StringFortargetFrameWork+SINGLE_SPACE+
                    
                    StringForOptimize+SINGLE_SPACE+
                    
                    Garbage+SINGLE_SPACE+
                    
                    StringForSettingTheDebugType+SINGLE_SPACE+
                    
                    AdditionalRefPathsToLookIn_prop+SINGLE_SPACE+
                    
                    Version11_ReferencesForCobrac+SINGLE_SPACE+
                    
                    Version30_ReferencesForCobrac+SINGLE_SPACE+
                    
                    Version35Or40_ReferencesForCobrac+
                    
                    (ReferenceStringToPassToCompiler!=null? ReferenceStringToPassToCompiler:SINGLE_SPACE)+
                    
                    SINGLE_SPACE+
                    
                    (CobraCompilerCommamdLineArguments_prop!=null?this.CobraCompilerCommamdLineArguments_prop:
                     SINGLE_SPACE)+
                    
                    SINGLE_SPACE+
                   
                    OutputResulValue+SINGLE_SPACE+
                  
                    (SourceFilesToCompile!=null ? SourceFilesToCompile:SINGLE_SPACE)+
                    
                    SINGLE_SPACE;
                  

            }
            
            catch (Exception ex)
            {

                // The assignment above is the last step of the try, so a failure leaves the result
                // as a single space; the flag is what tells Execute to return false.
                ERROR_OCCURED_WHILE_COMPILING = true;

                var ExcepMessage = !string.IsNullOrWhiteSpace(ex.ToString()) ? ex.ToString() : SINGLE_SPACE;
                Log.LogError(ONE_NEW_LINE+ExcepMessage);
               
            }
            return ArgumentStringsForCompiler;
        }
        
        #endregion
        
        #region Constructors
        /// <summary>
        /// MSBuild creates tasks through this parameterless constructor, which supplies a new
        /// CobraCompiler.
        /// </summary>
        public CobraMainBuildTask():this(new CobraCompiler())
        {
           
        }
        /// <summary>
        /// Lets a caller supply the compiler object, which is stored in the inherited compiler
        /// field.
        /// </summary>
        public CobraMainBuildTask(CobraCompiler compiler)
        {
            this.compiler = compiler;
        }
        #endregion
        
    }
}

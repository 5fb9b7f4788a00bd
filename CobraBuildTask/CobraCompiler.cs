using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Build.Utilities;
using System.Reflection.Emit;
using System.Reflection;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Windows.Forms;
using Cobra.Lang;
using CobraBuildTask.CommonAspects;

namespace CobraBuildTask
{
    /// <summary>
    /// Holds the compiler path, the raw argument string and the spawned cobra.exe process. Most
    /// option properties below return a fixed value or null and ignore assignment.
    /// </summary>
    public class CobraCompiler : IDisposable
    {

        public System.Collections.Generic.List<String> FILES_TO_COMPILE_prop
        {
            get { return FILES_TO_COMPILE; }
            set { FILES_TO_COMPILE = value; }
        }

        // argument supplied to cobra compiler
        private string ArgumentsToCompiler;

        /// Gives us the ability to kill the process forcibly passed as reference.
        private System.Diagnostics.Process CobraExeProcess;

        public string ArgumensToCompiler_prop
        {
            get { return ArgumentsToCompiler; }
            set { ArgumentsToCompiler = value; }
        }
        /// <summary>
        /// Gives us the ability to kill the process forcibly passed as reference.
        /// </summary>
        public System.Diagnostics.Process CobraExeProcess_prop
        {
            get { return CobraExeProcess; }
            set { CobraExeProcess = value; }
        }

        /// Holds the output(result) frim cobra compiler, in the end of compilation.
        private string ReturnStringFromCobraCompilerAfterCompilatoion;
        /// Holds the output(result) frim cobra compiler, in the end of compilation.
        public string ReturnStringFromCobraCompilerAfterCompilatoion_prop
        {
            get { return ReturnStringFromCobraCompilerAfterCompilatoion; }
            set { ReturnStringFromCobraCompilerAfterCompilatoion = value; }
        }



        /// <summary>
        /// Precondition: CobraCompilerPath_prop must be set, because Path.Combine throws on a null
        /// path. ArgumentsToCompiler is passed through unchanged.
        /// </summary>
        public void Compile()
        {
            ///SINCE PATH TO "Cobra.exe" IS "PropertiesFile"("Cobra.BuildLogic.props")
            string PathToCobraExe = System.IO.Path.Combine(this.CobraCompilerPath_prop, "cobra.exe");

            // WILL NOT OPEN OTHER CMD WINDOWS OF PROCESSING BUT WILL RETURN THE RESULT IN THE STRING.
            string ResultFromCobraProcess = CobraCore.RunCobraExe(PathToCobraExe, ArgumentsToCompiler, out CobraExeProcess);
            // This is the raw text from cobra.exe. It is not parsed here, so callers must check it
            // for errors themselves.
            ReturnStringFromCobraCompilerAfterCompilatoion_prop = ResultFromCobraProcess;
        }

        #region SOME INTERNAL PROPERTIES

        /// <summary>
        /// The getters return constants and the setters discard the value, so assigning these has
        /// no effect.
        /// </summary>
        private PEFileKinds TargetKind
        {
            get { return PEFileKinds.WindowApplication; }
            set { }
        }
        private PortableExecutableKinds ExecutableKind
        {
            get { return PortableExecutableKinds.ILOnly; }
            set { }
        }
        private ImageFileMachine Machine
        {
            get { return ImageFileMachine.I386; }
            set { }
        }
        /// <summary>
        /// Always null, whatever is assigned.
        /// </summary>
        public string MainFile
        {
            get { return null; } set { }
        }
        public string OutputAssembly
        {
            get { return null; } set { }
        }
        private bool IncludeDebugInformation
        {
            get { return false; } set { }
        }

        #endregion

        #region COMPILER OPTIONS

        /// <summary>
        /// Always null, whatever is assigned. No key file ever reaches the compiler through this
        /// property.
        /// </summary>
        public string KEY_FILE
        {
            get { return null; } set { }
        }

        // This contains the Cobra Compiler path,which we pick from the "Properties" file (Cobra.Build.props)
        private string CobraCompilerPath;
        /// <summary>
        /// Directory only, without "cobra.exe". Compile appends the file name, and the build tasks
        /// copy their own path here before running.
        /// </summary>
        public string CobraCompilerPath_prop
        {
            get { return CobraCompilerPath; }
            set { CobraCompilerPath = value; }
        }


        #endregion

        #region COMPILER OPTIONS which are not implement as properties

        /// the source files to compile
        private System.Collections.Generic.IList<string> SourceFiles
        { get { return null; } set { } }
        /// -backend:"args to pass to the back end compiler"
        public string BACK_END
        { get { return null; } set { } }
        /// -compileIfNeeded:true
        public string COMPILE_IF_NEEDED
        { get { return null; } set { } }
        /// -d:color="false or true"
        public string COLOR
        { get { return null; } set { } }
        /// -d:contract="false or true"
        public string CONTRACTS
        { get { return null; } set { } }
        /// --correctSource
        public string CORRECT_SOURCE
        { get { return null; } set { } }
        /// -d:DEBUG=false
        public string DEBUG
        { get { return null; } set { } }
        /// -d:debuggingTips="false or true"
        public string DEBUGGING_TIPS
        { get { return null; } set { } }
        /// -delaySign:"auto or 128-bit key in hex (meaning SHA-1)"
        public string DELAY_SIGN
        { get { return null; } set { } }
        /// -d:detailedStackTrace="false or true"
        public string DETAILED_STACK_TRACE
        { get { return null; } set { } }
        /// -embedRuntime:yes
        public string EMBED_RUN_TIME
        { get { return null; } set { } }
        /// -errorReport:predompt
        public string EXECPTION_REPORT
        { get { return null; } set { } }
        /// a list of cobra files and/or directory(ies) to compile
        private System.Collections.Generic.IList<string> FILES
        { get { return null; } set { } }
        /// -editor:vs || bd
        public string EDITOR
        { get { return null; } set { } }
        /// -d:includeAsserts=false
        public string INCLUDE_ASSERTS
        { get { return null; } set { } }
        /// indlude nil checks in the compile; true by default.
        public string INCLUDE_NIL_CHECK
        { get { return null; } set { } }
        /// -d:includeTests="false or true"
        public string INCLUDE_TESTS
        { get { return null; } set { } }
        /// -d:includeTraces="false or true"
        public string INCLUDE_TRACES
        { get { return null; } set { } }
        /// -keepIntermediateFiles:true This one is useful when trying to get to the bottom of 
        /// a difficult compiler issue. The files keep their original name but are put in a 
        /// sub-folder called _cobra/Output.
        public string KEEP_INTERMEDIATE_FILES
        { get { return null; } set { } }
        /// -keyFile:"path to key file"
        public string KEY_CONTAINER
        { get { return null; } set { } }
        /// where should cobra look for contracts.? a string sequence
        private System.Collections.Generic.IList<string> Library_DIRECTORY
        { get { return null; } set { } }
        /// -main:command
        public string MAIN
        { get { return null; } set { } }
        /// namespaces to import at the top of the compiled code
        public string NAMESPACE
        { get { return null; } set { } }
        /// -nativeCompiler:command
        public string NATIVE_COMPILER
        { get { return null; } set { } }
        /// -d:n="1234567890" number variable for doing stange things
        public string NUMBER
        { get { return null; } set { } }
        /// -optimize:1
        public string OPTIMIZE
        { get { return null; } set { } }
        /// -outfilename:name
        public string OUTFILENAME
        { get { return null; } set { } }
        /// -outputHtml:true
        public string OUTPUT_HTML
        { get { return null; } set { } }
        /// -package:"name of package"
        private System.Collections.Generic.IList<string> PKG
        { get { return null; } set { } }
        /// -reference:"path to dependant libraries"
        private System.Collections.Generic.IList<string> REFERENCE
        { get { return null; } set { } }
        /// -run args... (skips a load of the other compiler parts) need to pass a string or a 
        /// string sequence for can gether with $ in cmd for strings
        private System.Collections.Generic.IList<string> RUN_ARGS
        { get { return null; } set { } }
        /// -setupNativeCompiler:cargs to pass to the native compiler
        private System.Collections.Generic.IList<string> NATIVE_COMPILER_ARGS
        { get { return null; } set { } }
        /// -target:app||library||etc. for a dll
        public string TARGET
        { get { return null; } set { } }
        /// -d:timeit="false or true"
        public string TIMEIT
        { get { return null; } set { } }
        /// -turbo:true removes the runtime checks for stability.
        public string TURBO
        { get { return null; } set { } }
        /// verbosity level (0=quiet to 10=detailedly detailed)
        public string VERBOSITY
        { get { return null; } set { } }
        /// reference the needed dlls
        private System.Collections.Generic.IList<string> ReferencedAssemblies
        { get { return null; } set { } }
        /// the resource files to embed
        private System.Collections.Generic.IList<ResourceFile> ResourceFiles
        { get { return null; } set { } }
        #endregion

        /// <summary>
        /// Explicit implementation, reachable only through an IDisposable reference or a using
        /// block. The process exists only after RunCobraExe has filled it through its out
        /// parameter, hence the null check. Close runs before Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (CobraExeProcess_prop != null)
            {
                CobraExeProcess_prop.Close();
                CobraExeProcess_prop.Dispose();
            }
        }

        /// <summary>
        /// Starts as an empty list so callers can add files without a null check. The public setter
        /// can still replace it with null.
        /// </summary>
        private System.Collections.Generic.List<string> FILES_TO_COMPILE = new System.Collections.Generic.List<string>();
    }
}

/*
 * Describes a compiler object as a set of settable options plus a Compile call. The upper-case
 * properties hold individual compiler settings. Single values are strings, and settings that take
 * several entries, such as files, library directories, packages and references, are lists. The
 * remaining members describe the output assembly with System.Reflection types, and IDisposable
 * lets callers release the object with using.
 */
using Cobra;
using Cobra.Lang;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
namespace CobraBuildTask
{
    /// <summary>
    /// ICobraCompiler provides a mechanism for performing the
    /// various parts of the cobra.exe or cobrac compiler.
    /// </summary>
    public interface ICobraCompiler: IDisposable
    {
        /// <summary>
        /// The attribute silences the code-analysis rule against settable collection properties, so
        /// whole lists can be replaced.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Usability is important, and there's no validation to perform.")]
        IList<string> SourceFiles { get; set; }
        
        /// <summary>
        /// String-valued settings each hold one option value; the list-valued ones below hold
        /// settings that can repeat.
        /// </summary>
        string BACK_END { get; set; }
        string COMPILE_IF_NEEDED { get; set; }
        string COLOR { get; set; }
        string CONTRACTS { get; set; }
        string CORRECT_SOURCE { get; set; }
        string DEBUG { get; set; }
        string DEBUGGING_TIPS { get; set; }
        string DELAY_SIGN { get; set; }
        string DETAILED_STACK_TRACE { get; set; }
        string EMBED_RUN_TIME { get; set; }
        string EXECPTION_REPORT { get; set; }
        IList<string> FILES { get; set; }
        IList<string> FILES_TO_COMPILE { get; set; }
        string EDITOR { get; set; }
        string INCLUDE_ASSERTS { get; set; }
        string INCLUDE_NIL_CHECK { get; set; }
        string INCLUDE_TESTS { get; set; }
        string INCLUDE_TRACES { get; set; }
        string KEEP_INTERMEDIATE_FILES { get; set; }
        string KEY_CONTAINER { get; set; }
        string KEY_FILE { get; set; }
        IList<string> LIBRARY_DIRECTORY { get; set; }
        string MAIN { get; set; }
        string NAMESPACE { get; set; }
        string NATIVE_COMPILER { get; set; }
        string NUMBER { get; set; }
        string OPTIMIZE { get; set; }
        string OUTFILENAME { get; set; }
        string OUTPUT_HTML { get; set; }
        IList<string> PKG { get; set; }
        /// <summary>
        /// REFERENCE is a separate member from ReferencedAssemblies further down; the interface
        /// does not tie the two together.
        /// </summary>
        IList<string> REFERENCE { get; set; }
        IList<string> RUN_ARGS { get; set; }
        IList<string> NATIVE_COMPILER_ARGS { get; set; }
        string TARGET { get; set; }
        string TIMEIT { get; set; }
        string TURBO { get; set; }
        string VERBOSITY { get; set; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Usability is important, and there's no validation to perform.")]
        IList<string> ReferencedAssemblies { get; set; }
        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Usability is important, and there's no validation to perform.")]
        IList<ResourceFile> ResourceFiles { get; set; }
        /// <summary>
        /// Takes no arguments and returns nothing, so all input has to be set on the properties
        /// before the call.
        /// </summary>
        void Compile();
        
        /// <summary>Gets or sets the type of the main executable.</summary>
        PEFileKinds TargetKind { get; set; }
        
        /// <summary>Gets or sets the executable kind.</summary>
        PortableExecutableKinds ExecutableKind { get; set; }
        
        
        /// <summary>Gets or sets the machine type.</summary>
        ImageFileMachine Machine { get; set; }
        
        /// <summary>Gets or sets the main file.</summary>
        string MainFile { get; set; }
        
        /// <summary>Gets or sets the output name.</summary>
        string OutputAssembly { get; set; }
        
        /// <summary>Gets or sets a value indicating whether to include debug info.</summary>
        bool IncludeDebugInformation { get; set; }
         /// <summary>
         /// Holds the location of the cobra executable, matching the property of the same name on
         /// the build tasks.
         /// </summary>
         string CobraCompilerPath_prop { get; set; }
    }
}

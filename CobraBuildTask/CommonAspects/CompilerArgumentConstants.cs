namespace CobraBuildTask.CommonAspects.CobraCompilerConstantArguments
{
    /// <summary>
    /// The switches of the cobra compiler that the tasks write into its command line.
    /// </summary>
    public static class CobraCompilerSwitches
    {
        public const string LIBRARY_DIRECTORY = "-lib:";
        public const string REFERENCE = "-r:";
        public const string OUT = "-out:";
        /// <summary>
        /// This is the whole switch. The debug switch instead takes its value after the colon.
        /// </summary>
        public const string OPTIMIZE = "-optimize:1";
        public const string DEBUG = "-debug:";
        public const string NATIVE_COMPILER_ARGS = "-native-compiler-args:";
        /// <summary>
        /// This is written inside the -native-compiler-args: value, so it takes the native
        /// compiler's slash form rather than cobra's dash form.
        /// </summary>
        public const string RESOURCE = "/resource:";
    }
}

namespace CobraBuildTask.CommonAspects.CobraAssemblyArgsConstants
{
    /// <summary>
    /// The values of cobra's -t: switch, the endings of the assemblies it makes, and the debug type it takes by default.
    /// </summary>
    public static class CobraAssemblyArgs
    {
        public const string TARGET_EXE = "exe";
        public const string TARGET_WINEXE = "winexe";
        /// <summary>
        /// Besides -t:, this value is what chooses the .dll extension for the output.
        /// </summary>
        public const string TARGET_LIB = "lib";
        public const string EXE_EXTENSION = ".exe";
        public const string DLL_EXTENSION = ".dll";
        public const string DEFAULT_DEBUG_TYPE = "auto";
    }
}

namespace CobraBuildTask.CommonAspects.CompilerArgumentsEnums
{
    /// <summary>
    /// The values of the CopyToOutputDirectory metadata of None and Content files.
    /// </summary>
    public enum CopyToOutputDirectoryOptions
    {
        /// <summary>
        /// Never comes first, so a failed Enum.TryParse leaves Never and the file is not copied.
        /// </summary>
        Never, Always, PreserveNewest
    }
}

/*
 * Performs a rebuild as one MSBuild task by running two other tasks in sequence. Execute first
 * runs CobraCleanTask in DeletOnlyGivenDirectory mode on OutputPath_prop. It then creates a
 * CobraMainBuildTask and copies into it the sources, references, file groups, compiler path and
 * arguments, output, optimization, platform, naming and debug settings, and runs it. Both child
 * tasks share this task's BuildEngine, so their messages reach the same log. The build runs even
 * if cleaning reports failure, and the result is true only when both succeed.
 */
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System;

namespace CobraBuildTask
{
    public class CobraRebuildTask : Task
    {
        #region Data Memebers

        /// <summary>
        /// Backing fields for the public properties below; MSBuild fills them through those
        /// properties from the task's parameters in the project file.
        /// </summary>
        ITaskItem DebugType;
        ITaskItem DebugSymbolsRequired;
        string ResourceFilesToInclude;
        ITaskItem[] EmbeddAsResources;
        ITaskItem[] NoneActionFiles;
        ITaskItem[] ContentActionFiles;
        ITaskItem[] FoldersInProject;
        ITaskItem ExeOrDll;
        ITaskItem OutputPath;
      
        ITaskItem ExtraReferenceAssemblyPaths;
        ITaskItem[] ExtraCompileFilePaths;
        ITaskItem OptimizeOrNot;
        ITaskItem PlatformTarget;
        ITaskItem RootNamespace;
        ITaskItem AssemblyNameForThisApp;
        ITaskItem[] sources;
        ITaskItem[] resources;
        string targetType;
        string mainFile;
        string outputAssembly;
        
       
        string platform;
        bool emitDebugInformation;
        ITaskItem[] references;
        string CobraCompilerPath;
        string CobraCompilerCommamdLineArguments;
       
        
        
        #endregion
       
        #region Executable Method
         public override bool Execute()
        {
            try {
             // Progress is logged at warning level, like the command line logged by the build
             // task.
             Log.LogWarning("intializing Clean");
            
            
                // DeletOnlyGivenDirectory removes exactly the output path, not the enclosing bin
                // folder that the clean task's default mode would delete.
                var CleanTaskInstance=new CobraCleanTask(CobraBuildTask.CobraCleanTask.CleaningOptions.DeletOnlyGivenDirectory);
                CleanTaskInstance.OutputPath_prop=  this.OutputPath_prop;
                // A task logs through its BuildEngine, so the engine is assigned before Execute;
                // without it the child's Log calls have nowhere to write.
                CleanTaskInstance.BuildEngine=this.BuildEngine;
                Log.LogWarning("Executing Clean");
                // The result is kept rather than checked, so a failed clean does not stop the
                // build.
                bool Cleaned = CleanTaskInstance.Execute();
               
                Log.LogWarning("initializing build");
                // The initializer assigns the same ITaskItem objects and arrays to the child, so
                // it works on exactly what MSBuild passed to this task.
                var  cobraBuildTaskInstance=new CobraBuildTask.CobraMainBuildTask() {  
                    Sources  =this.Sources, 
                    EmbeddAsResources_prop=this.EmbeddAsResources_prop, 
                    NoneActionFiles_prop=this.NoneActionFiles_prop,
                    ContentActionFiles_prop=this.ContentActionFiles_prop,
                    References=this.References,
                    CobraCompilerPath_prop=this.CobraCompilerPath_prop,              
                    CobraCompilerCommamdLineArguments_prop=this.CobraCompilerCommamdLineArguments_prop,
                    
                    ExeOrDll_prop=this.ExeOrDll_prop,                
                    OutputPath_prop=this.OutputPath_prop,    
                    OptimizeOrNot_prop=this.OptimizeOrNot_prop,               
                    PlatformTarget_prop=this.PlatformTarget_prop,
                    MainFile=this.MainFile,
               
                     RootNamespace_prop=this.RootNamespace_prop,         
                     AssemblyNameForThisApp_prop=this.AssemblyNameForThisApp_prop,
                       
                       ExtraReferenceAssemblyPaths_prop=this.ExtraReferenceAssemblyPaths_prop,
                        FoldersInProject_prop=this.FoldersInProject_prop,
                        DebugSymbolsRequired_prop=DebugSymbolsRequired_prop,
                        DebugType_prop=DebugType_prop
                    };
                
              
                Log.LogWarning("Executing build");
                cobraBuildTaskInstance.BuildEngine=this.BuildEngine;
                // The build task returns false on a compiler error or on an exception it caught
                // and logged itself.
                bool Built = cobraBuildTaskInstance.Execute();
               
                
                // Both parts must succeed: a successful build after a failed clean still yields
                // false.
                return Cleaned && Built;}
            catch(Exception Ex)
            {
                // Exceptions that neither child task handles end here and make the rebuild fail.
                Log.LogErrorFromException(Ex);
            }
            return false;
        }
         
        #endregion
       
        #region all properties
        /// <summary>
        /// Auto-implemented, unlike the other properties, which use the fields above.
        /// </summary>
        public ITaskItem IsRebuild_prop
        {
            get;
            set;
        }
        
         /// <summary>
         /// Forwarded to the build task as DebugType_prop.
         /// </summary>
         public  ITaskItem DebugType_prop
        {
            get {
                return DebugType;
            }
            set {
                DebugType = value;
            }
        }
        public  ITaskItem DebugSymbolsRequired_prop
        {
            get {
                return DebugSymbolsRequired;
            }
            set {
                DebugSymbolsRequired = value;
            }
        }
        public  string ResourceFilesToInclude_prop
        {
            get {
                return ResourceFilesToInclude;
            }
            set {
                ResourceFilesToInclude = value;
            }
        }
        /// <summary>
        /// Forwarded unchanged to the build task, which processes these items before building its
        /// command line.
        /// </summary>
        public  ITaskItem[] EmbeddAsResources_prop
        {
            get {
                return EmbeddAsResources;
            }
            set {
                EmbeddAsResources = value;
            }
        }
        public ITaskItem[] NoneActionFiles_prop
        {
            get {
                return NoneActionFiles;
            }
            set {
                NoneActionFiles = value;
            }
        }
        public ITaskItem[] ContentActionFiles_prop
        {
            get {
                return ContentActionFiles;
            }
            set {
                ContentActionFiles = value;
            }
        }
        public ITaskItem[] FoldersInProject_prop
        {
            get {
                return FoldersInProject;
            }
            set {
                FoldersInProject = value;
            }
        }
        public ITaskItem ExeOrDll_prop
        {
            get {
                return ExeOrDll;
            }
            set {
                ExeOrDll = value;
            }
        }
        /// <summary>
        /// The same item goes to both the clean task and the build task, so the path that is
        /// deleted is the output path the build is configured with.
        /// </summary>
        public ITaskItem OutputPath_prop
        {
            get {
                return OutputPath;
            }
            set {
                OutputPath = value;
            }
        }
        public ITaskItem ExtraReferenceAssemblyPaths_prop
        {
            get {
                return ExtraReferenceAssemblyPaths;
            }
            set {
                ExtraReferenceAssemblyPaths = value;
            }
        }
        public ITaskItem[] ExtraCompileFilePaths_prop
        {
            get {
                return ExtraCompileFilePaths;
            }
            set {
                ExtraCompileFilePaths = value;
            }
        }
       
        public  ITaskItem OptimizeOrNot_prop
        {
            get {
                return OptimizeOrNot;
            }
            set {
                OptimizeOrNot = value;
            }
        }
        public  ITaskItem PlatformTarget_prop
        {
            get {
                return PlatformTarget;
            }
            set {
                PlatformTarget = value;
            }
        }
        public  ITaskItem RootNamespace_prop
        {
            get {
                return RootNamespace;
            }
            set {
                RootNamespace = value;
            }
        }
        public  ITaskItem AssemblyNameForThisApp_prop
        {
            get {
                return AssemblyNameForThisApp;
            }
            set {
                AssemblyNameForThisApp = value;
            }
        }
       
        /// <summary>
        /// Passed to the build task's Sources, from which it forms the source file list placed last
        /// on the command line.
        /// </summary>
        public ITaskItem[] Sources
        {
            get {
                return sources;
            }
            set {
                this.sources = value;
            }
        }
        public ITaskItem[] Resources
        {
            get {
                return resources;
            }
            set {
                this.resources = value;
            }
        }
        public string TargetType
        {
            get {
                return targetType;
            }
            set {
                this.targetType = value;
            }
        }
        /// <summary>
        /// Forwarded to the build task's MainFile.
        /// </summary>
        public string MainFile
        {
            get {
                return mainFile;
            }
            set {
                this.mainFile = value;
            }
        }
        public string OutputAssembly
        {
            get {
                return outputAssembly;
            }
            set {
                this.outputAssembly = value;
            }
        }
        
        
        
        public string Platform
        {
            get {
                return platform;
            }
            set {
                this.platform = value;
            }
        }
        public bool EmitDebugInformation {
            get {
                return emitDebugInformation;
            }
            set {
                this.emitDebugInformation = value;
            }
        }
        /// <summary>
        /// Forwarded to the build task's References, which become the project reference part of the
        /// compiler command line.
        /// </summary>
        public ITaskItem[] References
        {
            get {
                return references;
            }
            set {
                this.references = value;
            }
        }
        

        /// <summary>
        /// Forwarded to the build task, which in turn copies it into its compiler object before
        /// running.
        /// </summary>
        public string CobraCompilerPath_prop
        {
            get {
                return CobraCompilerPath;
            }
            set {
                CobraCompilerPath = value;
            }
        }
        /// <summary>
        /// Forwarded unchanged; the build task places this text on the command line after the
        /// references and before the output setting.
        /// </summary>
        public  string CobraCompilerCommamdLineArguments_prop
        {
            get {
                return CobraCompilerCommamdLineArguments;
            }
            set {
                CobraCompilerCommamdLineArguments = value;
            }
        }
             
        #endregion
    }
}

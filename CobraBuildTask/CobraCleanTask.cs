/*
 * Deletes a build output directory as an MSBuild task. Execute takes the full path of the
 * OutputPath_prop item. In DeleteBinDirectory mode, the default, it cuts that path back to the
 * first "bin" segment so the whole bin folder is removed. It then deletes the directory
 * recursively if it exists. When no item was given it only logs a warning and still succeeds; any
 * exception is logged as an error and makes Execute return false.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace CobraBuildTask
{
    public class CobraCleanTask : Microsoft.Build.Utilities.Task
    {
       
        ITaskItem OutputPathOfSolution;
        public ITaskItem OutputPath_prop
        {
            get  
            {
                
                 return OutputPathOfSolution;
            }
            set  
            { 
                
                OutputPathOfSolution = value; 
            }
        }
        public enum CleaningOptions
        {
            //deletes the given directory in the dirctory keyword
            DeletOnlyGivenDirectory,
            
            DeleteBinDirectory,//Deletes the bin directory whichever it is....
            None
         }
        /// <summary>
        /// Defaults to DeleteBinDirectory, so an instance made through the parameterless
        /// constructor, as MSBuild creates tasks, removes the whole bin folder rather than only the
        /// given path.
        /// </summary>
        private CleaningOptions OptionToEmployWhileCleaning = CleaningOptions.DeleteBinDirectory;
        CleaningOptions OptionToEmployWhileCleaning_prop
        {
            set {
                OptionToEmployWhileCleaning = value;
            }
            get {
                return OptionToEmployWhileCleaning;
            }
        }
        public CobraCleanTask()
        {
        } 
        /// <summary>
        /// The mode property is not public, so this constructor is the only way to choose a mode
        /// from outside the class; CobraRebuildTask uses it.
        /// </summary>
        public CobraCleanTask(CleaningOptions CleanOption)
        {
            OptionToEmployWhileCleaning_prop=CleanOption;
        }
        public override bool Execute()
        {
            try
            {
                if(OutputPathOfSolution!=null)
                {
                    // FullPath is standard MSBuild item metadata that gives the absolute path of
                    // the item.
                    string folderToBeDeleted=this.OutputPath_prop.GetMetadata("FullPath");
                    
                    
                    //deleting the bin directory that holds the output path passed from the project file
                    if(OptionToEmployWhileCleaning_prop==CleaningOptions.DeleteBinDirectory && ((folderToBeDeleted!=null)
                       && folderToBeDeleted.Contains(Path.DirectorySeparatorChar+"bin")))
                    {
                     // Example: for C:\proj\bin\Debug the match is at index 7, and keeping index+4
                     // characters (the separator plus "bin") yields C:\proj\bin.
                     int index=folderToBeDeleted.IndexOf(Path.DirectorySeparatorChar+"bin");
                    folderToBeDeleted=folderToBeDeleted.Substring(0,index+4);
                    }
                    // The existence check turns an absent folder into a silent success; the true
                    // flag removes files and subfolders too.
                    if(folderToBeDeleted!=null && Directory.Exists(folderToBeDeleted))
                    Directory.Delete(folderToBeDeleted,true);
                }
                else
                {
                    this.Log.LogWarning("Metadata To Clean Was Empty or null therefore did nothing");
                }
                return true;
            }
            catch(Exception Ex)
            {
                Log.LogErrorFromException(Ex);
            }
            return false;
        }
         
        
    }
}

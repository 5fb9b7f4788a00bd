/*
 * Copies Cobra.Lang.dll from the directory in the first argument into the directory in the second,
 * overwriting any existing copy. It echoes each argument, requires exactly two, then checks both
 * directories and the source file, stopping with a message at the first failed check. Any
 * exception is printed, and the console waits for a key.
 */
using System;
using System.IO;
namespace CobraLangDllCopy
{
    class Program
    {
        static void Main(string[] args)
        {
            foreach (string s in args)
            {
                System.Console.WriteLine(s);
            }
            // Any count other than two is rejected, so three arguments print the usage line and
            // wait for a key.
            if (args.Length > 2 || args.Length < 2)
            {
                System.Console.WriteLine("Only two parameters required Path_To_Copy_From and Path_To_Copy_To");
                System.Console.ReadKey();
            }
            else
            {
                string cobraDirectoryPathString = args[0];
                string nppPluginDirectoryPathString = args[1];
                try
                {
                    // The missing-directory and missing-file cases return at once without waiting
                    // for a key, unlike the wrong-count and exception paths.
                    if (Directory.Exists(args[0]) == false)
                    {
                        System.Console.WriteLine("Directory {0} does not exist", args[0]);
                        return;
                    }

                    if (Directory.Exists(args[1]) == false)
                    {
                        System.Console.WriteLine("Directory {0} does not exist", args[1]);
                        return;
                    }

                    string cobraLangDllFileNameString = Path.Combine(cobraDirectoryPathString, "Cobra.Lang.dll");
                    if (File.Exists(cobraLangDllFileNameString) == false)
                    {
                        System.Console.WriteLine("File does not exist {0} ", cobraLangDllFileNameString);
                        return;
                    }

                    string fullPathNPPLangAssemblyFileName = Path.Combine(nppPluginDirectoryPathString, "Cobra.Lang.dll");
                    // Passing true overwrites a file of the same name in the destination instead
                    // of throwing.
                    File.Copy(cobraLangDllFileNameString, fullPathNPPLangAssemblyFileName, true);
                    System.Console.WriteLine("Copied...");
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    System.Console.ReadKey();
                }

            }

        }
    }
}

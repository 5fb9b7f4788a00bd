using System;
using System.IO;
using Xunit;

namespace CobraBuildTask.Tests
{
    /// The programs started as the README starts them.
    public class StartTests
    {
        [Fact]
        public void Xbuild_BuildsTheExample()
        {
            string example = Path.Combine(Places.Root, "examples", "Hello");
            if (Directory.Exists(Path.Combine(example, "bin")))
                Directory.Delete(Path.Combine(example, "bin"), true);
            string output;

            Assert.True(Places.Run("xbuild", "\"" + Path.Combine(example, "Hello.cobraproj") + "\" /t:Build", out output) == 0, output);
            Assert.True(File.Exists(Path.Combine(example, "bin", "Debug", "Hello.exe")), output);
            Assert.Equal(File.ReadAllText(Path.Combine(example, "greeting.txt")), File.ReadAllText(Path.Combine(example, "bin", "Debug", "greeting.txt")));
        }

        // the program's build output, beside the tests' own: CobraLangDllCopy/bin/<configuration>/net48/
        static readonly string CobraLangDllCopy = Path.Combine(Places.Root, "CobraLangDllCopy",
            AppDomain.CurrentDomain.BaseDirectory.Substring(AppDomain.CurrentDomain.BaseDirectory.LastIndexOf("bin" + Path.DirectorySeparatorChar)), "CobraLangDllCopy.exe");

        [Fact]
        public void CobraLangDllCopy_CopiesTheDllIntoThePluginFolder()
        {
            string plugins = Places.NewFolder();
            string output;

            Assert.Equal(0, Places.Run("mono", "\"" + CobraLangDllCopy + "\" \"" + Places.CobraFolder + "\" \"" + plugins + "\"", out output));
            Assert.Contains("Copied...", output);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Places.CobraFolder, "Cobra.Lang.dll")), File.ReadAllBytes(Path.Combine(plugins, "Cobra.Lang.dll")));
        }

        [Fact]
        public void CobraLangDllCopy_ReportsWrongArgumentsAndMissingFolders()
        {
            string output;
            Places.Run("mono", "\"" + CobraLangDllCopy + "\" \"" + Places.CobraFolder + "\"", out output);
            Assert.Contains("Only two parameters required Path_To_Copy_From and Path_To_Copy_To", output);

            string missing = Path.Combine(Places.NewFolder(), "missing");
            Places.Run("mono", "\"" + CobraLangDllCopy + "\" \"" + Places.CobraFolder + "\" \"" + missing + "\"", out output);
            Assert.Contains("Directory " + missing + " does not exist", output);

            string emptyCobraFolder = Places.NewFolder();
            Places.Run("mono", "\"" + CobraLangDllCopy + "\" \"" + emptyCobraFolder + "\" \"" + Places.NewFolder() + "\"", out output);
            Assert.Contains("File does not exist " + Path.Combine(emptyCobraFolder, "Cobra.Lang.dll"), output);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using CobraBuildTask.CommonAspects;
using Microsoft.Build.Utilities;
using Xunit;

namespace CobraBuildTask.Tests
{
    /// Each task called as MSBuild calls it: parameters set, then Execute().
    public class CobraTaskTests
    {
        const string HELLO = "class Program\n\n\tdef main\n\t\tprint 'Hello'\n\t\ttest\n\t\t\tassert true\n\t\tbody\n\t\t\tpass\n";

        readonly RecordingBuildEngine engine = new RecordingBuildEngine();
        readonly string folder = Places.NewFolder();

        string OutputFolder { get { return Path.Combine(folder, "bin", "Debug"); } }

        T Configure<T>(T task, params string[] sources) where T : CommonCobraOperations
        {
            foreach (string source in sources)
                if (!File.Exists(Path.Combine(folder, source)))
                    File.WriteAllText(Path.Combine(folder, source), HELLO);
            task.BuildEngine = engine;
            task.Sources = sources.Select(source => new TaskItem(Path.Combine(folder, source))).ToArray();
            task.OutputPath_prop = new TaskItem(OutputFolder + Path.DirectorySeparatorChar);
            task.AssemblyNameForThisApp_prop = new TaskItem("Hello");
            task.CobraCompilerPath_prop = Places.CobraFolder;
            return task;
        }

        string CommandLine { get { return engine.Warnings.Single(w => w.Message.StartsWith("CommandLine Passed To Cobra Compiler")).Message; } }

        [Fact]
        public void Build_WritesTheAssemblyAndCopiesContent()
        {
            File.WriteAllText(Path.Combine(folder, "greeting.txt"), "World");
            var content = new TaskItem(Path.Combine(folder, "greeting.txt"));
            content.SetMetadata("CopyToOutputDirectory", "PreserveNewest");
            var build = Configure(new CobraMainBuildTask(), "Hello.cobra");
            build.ContentActionFiles_prop = new[] { content };

            Assert.True(build.Execute());
            Assert.Contains(Path.Combine(folder, "Hello.cobra"), File.ReadAllText(Path.Combine(OutputFolder, "Hello.exe")));
            Assert.Equal("World", File.ReadAllText(Path.Combine(OutputFolder, "greeting.txt")));
            Assert.Contains(engine.Messages, m => m.Contains("Compiled"));
        }

        [Fact]
        public void Build_PassesTheProjectSettingsToCobra()
        {
            var resource = new TaskItem(Path.Combine(folder, "icon.resources"));
            var hinted = new TaskItem("Lib");
            hinted.SetMetadata("HintPath", "/libs/Lib.dll");
            var build = Configure(new CobraMainBuildTask(), "Hello.cobra");
            build.ExeOrDll_prop = new TaskItem("Library");
            build.OptimizeOrNot_prop = new TaskItem("true");
            build.DebugSymbolsRequired_prop = new TaskItem("true");
            build.References = new[] { new TaskItem("System.Xml"), hinted };
            build.EmbeddAsResources_prop = new[] { resource };
            build.ExtraReferenceAssemblyPaths_prop = new TaskItem("/first;/second");
            build.CobraCompilerCommamdLineArguments_prop = "-verbosity:1;-turbo";

            Assert.True(build.Execute());
            string commandLine = CommandLine;
            Assert.Contains("\"-t:lib\"", commandLine);
            Assert.Contains("-out:\"" + Path.Combine(OutputFolder, "Hello.dll") + "\"", commandLine);
            Assert.Contains(" -optimize:1", commandLine);
            Assert.Contains(" -debug:auto", commandLine);
            Assert.Contains(" -r:\"System.Xml\" -r:\"/libs/Lib.dll\"", commandLine);
            Assert.Contains(" -lib:\"/first\" -lib:\"/second\"", commandLine);
            Assert.Contains("-verbosity:1 -turbo -native-compiler-args:\"/resource:" + resource.ItemSpec + "\"", commandLine);
            Assert.True(File.Exists(Path.Combine(OutputFolder, "Hello.dll")));
        }

        [Fact]
        public void Build_ReportsCobrasErrorsAndWarningsWithTheirPlace()
        {
            File.WriteAllText(Path.Combine(folder, "Bad.cobra"), "class Bad\n\n\tdef main\n\t  pass\n");
            var build = Configure(new CobraMainBuildTask(), "notes.txt", "Bad.cobra");

            Assert.False(build.Execute());
            var warning = Assert.Single(engine.Warnings, w => w.File == Path.Combine(folder, "notes.txt"));
            Assert.Contains(".cobra", warning.Message);
            var error = Assert.Single(engine.Errors);
            Assert.Equal(Path.Combine(folder, "Bad.cobra"), error.File);
            Assert.Equal(4, error.LineNumber);
            Assert.Equal(2, error.ColumnNumber);
            Assert.Equal("Cannot mix tabs and spaces in indentation.", error.Message);
            Assert.False(File.Exists(Path.Combine(OutputFolder, "Hello.exe")));
        }

        [Fact]
        public void Build_FailsWhenASourceIsMissing()
        {
            var build = Configure(new CobraMainBuildTask());
            build.Sources = new[] { new TaskItem(Path.Combine(folder, "Missing.cobra")) };

            Assert.False(build.Execute());
            Assert.Equal(Path.Combine(folder, "Missing.cobra"), Assert.Single(engine.Errors).File);
        }

        [Fact]
        public void Run_LogsWhatCobraSays()
        {
            Assert.True(Configure(new CobraRunTask(), "Hello.cobra").Execute());
            Assert.StartsWith(" -run ", CommandLine.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[1]);
            Assert.Contains(engine.Messages, m => m.Contains("Would run " + Path.Combine(OutputFolder, "Hello.exe")));
        }

        [Fact]
        public void Test_WritesTheResultsFileAndShowsIt()
        {
            string stubs = Path.Combine(Places.Root, "stubs");
            string path = Environment.GetEnvironmentVariable("PATH");
            if (!path.Contains(stubs))
                Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);

            Assert.True(Configure(new CobraRunTestTask(), "Hello.cobra").Execute());
            string results = File.ReadAllText(Path.Combine(OutputFolder, "Hello_Test.txt"));
            Assert.Contains(Path.Combine(folder, "Hello.cobra") + ": 1 test sections", results);
            Assert.Contains("New Test", results);
            Assert.DoesNotContain(engine.Warnings, w => w.Message.Contains("Notepad"));
        }

        [Fact]
        public void Highlight_WritesHtmlBesideTheSource()
        {
            Assert.True(Configure(new CobraHighlightTask(), "Hello.cobra").Execute());
            Assert.Contains("print &#39;Hello&#39;", File.ReadAllText(Path.Combine(folder, "Hello.cobra.html")));
        }

        [Fact]
        public void Clean_DeletesTheBinFolder()
        {
            Directory.CreateDirectory(OutputFolder);
            File.WriteAllText(Path.Combine(OutputFolder, "Hello.exe"), "old");
            var clean = new CobraCleanTask { BuildEngine = engine, OutputPath_prop = new TaskItem(OutputFolder + Path.DirectorySeparatorChar) };

            Assert.True(clean.Execute());
            Assert.False(Directory.Exists(Path.Combine(folder, "bin")));
        }

        [Fact]
        public void Clean_WithNoOutputPath_WarnsAndDoesNothing()
        {
            Assert.True(new CobraCleanTask { BuildEngine = engine }.Execute());
            Assert.Contains("Metadata To Clean Was Empty", Assert.Single(engine.Warnings).Message);
        }

        [Fact]
        public void Rebuild_CleansTheOutputFolderThenBuilds()
        {
            var built = Configure(new CobraMainBuildTask(), "Hello.cobra");
            Directory.CreateDirectory(OutputFolder);
            File.WriteAllText(Path.Combine(OutputFolder, "stale.txt"), "old");
            var rebuild = new CobraRebuildTask
            {
                BuildEngine = engine, Sources = built.Sources, OutputPath_prop = built.OutputPath_prop,
                AssemblyNameForThisApp_prop = built.AssemblyNameForThisApp_prop, CobraCompilerPath_prop = Places.CobraFolder
            };

            Assert.True(rebuild.Execute());
            Assert.False(File.Exists(Path.Combine(OutputFolder, "stale.txt")));
            Assert.True(File.Exists(Path.Combine(OutputFolder, "Hello.exe")));

            File.WriteAllText(Path.Combine(folder, "Hello.cobra"), "class Bad\n\n\tdef main\n\t  pass\n");
            Assert.False(rebuild.Execute());
        }

        [Fact]
        public void CobraCompiler_Compile_KeepsCobrasAnswer()
        {
            string source = Path.Combine(folder, "Hello.cobra");
            string output = Path.Combine(folder, "Hello.exe");
            File.WriteAllText(source, HELLO);
            var compiler = new CobraCompiler { CobraCompilerPath_prop = Places.CobraFolder, ArgumensToCompiler_prop = "-compile -out:\"" + output + "\" \"" + source + "\"" };

            compiler.Compile();
            Assert.Equal("Compiled " + output, compiler.ReturnStringFromCobraCompilerAfterCompilatoion_prop.Trim());
            Assert.True(File.Exists(output));

            compiler.CobraCompilerPath_prop = folder;
            Assert.Throws<System.ComponentModel.Win32Exception>(() => compiler.Compile());
        }
    }
}

// Stand-in for cobra.exe, the Cobra compiler, which can't be had here. It reads the command line
// that the Cobra build tasks write, refuses a source the way the compiler does first, and then does
// a plain form of the job: -compile and -run write the -out: file as a text placeholder, -test counts
// the test sections of each source, -highlight writes each source as HTML beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace CobraStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            string command = "-run"; // cobra runs its sources when no command is given
            string outFile = null;
            var sources = new List<string>();
            foreach (string arg in args)
            {
                if (arg == "-compile" || arg == "-run" || arg == "-test" || arg == "-highlight")
                    command = arg;
                else if (arg.StartsWith("-out:"))
                    outFile = arg.Substring("-out:".Length).Trim('"');
                else if (!arg.StartsWith("-")) // -t:, -r:, -lib: and the other switches are taken and not used
                    sources.Add(arg);
            }
            if (sources.Count == 0)
            {
                Console.WriteLine("error: No source files given.");
                return 1;
            }
            foreach (string source in sources)
            {
                if (!source.EndsWith(".cobra", StringComparison.OrdinalIgnoreCase))
                    Console.WriteLine("{0}: warning: File name does not end in .cobra.", source);
                string error = FirstError(source);
                if (error != null)
                {
                    Console.WriteLine(error);
                    return 1;
                }
            }
            outFile = outFile ?? Path.ChangeExtension(sources[0], ".exe");
            switch (command)
            {
                case "-test":
                    foreach (string source in sources)
                        Console.WriteLine("{0}: {1} test sections", source, File.ReadAllLines(source).Count(line => line.Trim() == "test"));
                    break;
                case "-highlight":
                    foreach (string source in sources)
                    {
                        File.WriteAllText(source + ".html", "<html><body><pre>" + WebUtility.HtmlEncode(File.ReadAllText(source)) + "</pre></body></html>");
                        Console.WriteLine("Highlighted {0}", source + ".html");
                    }
                    break;
                default:
                    File.WriteAllText(outFile, "Placeholder of the cobra stand-in, compiled from:" + Environment.NewLine + string.Join(Environment.NewLine, sources));
                    Console.WriteLine("Compiled {0}", outFile);
                    if (command == "-run")
                        Console.WriteLine("Would run {0}", outFile);
                    break;
            }
            return 0;
        }

        static string FirstError(string source)
        {
            if (!File.Exists(source))
                return source + ": error: Cannot find file.";
            string[] lines = File.ReadAllLines(source);
            for (int i = 0; i < lines.Length; i++)
            {
                string indent = lines[i].Substring(0, lines[i].Length - lines[i].TrimStart(' ', '\t').Length);
                if (indent.Contains(' ') && indent.Contains('\t'))
                {
                    int column = indent.IndexOf(indent[0] == ' ' ? '\t' : ' ') + 1;
                    return string.Format("{0}({1},{2}): error: Cannot mix tabs and spaces in indentation.", source, i + 1, column);
                }
            }
            return null;
        }
    }
}

// Stand-in for the installer that the program downloads and runs: records the arguments it was
// started with, one line per run, in the file named by INSTALLER_ARGS_FILE (else installer-args.txt).
using System;
using System.IO;

internal static class Program
{
    private static void Main(string[] args)
    {
        string file = Environment.GetEnvironmentVariable("INSTALLER_ARGS_FILE") ?? "installer-args.txt";
        File.AppendAllText(file, string.Join(" ", args) + Environment.NewLine);
    }
}

/*
 * Command-line entry point that checks for four or five arguments, resolves the workspace folder
 * and the input, eigenvalue, mass and optional static file names, opens the log in the workspace
 * and hands everything to AnalysisRun.Driver. A missing folder or file prints an error and ends
 * before any analysis, while an empty argument keeps that file's default name.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using SINReadAndProcessing;

namespace FramePostProcessing.EarthquakeRSA
{
    class Program
    {
        static void Main(string[] args)
        {
            var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            string version = versionInfo.ProductVersion;
            Console.WriteLine(versionInfo.ProductName + " version: " + version);
            // Invariant culture makes numbers read and written with '.' as the decimal separator
            // regardless of the machine's regional settings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // These defaults stay when the matching argument is empty; staticFileName stays "NONE"
            // with four arguments, which selects Driver's base-load-only branch.
            string workspaceFolderName = " ";
            string inputFileName = "earthquakeRSA.inp";
            string eigenvFileName = "R1_eigen.SIN";
            string massFileName = "M1.SIF";
            string staticFileName = "NONE";
            // Four arguments leave the static file unset; any other count ends with an error.
            if (args.Length == 5 || args.Length == 4)
            {
                Console.WriteLine("Input args length is " + args.Length);
                for (int i = 0; i < args.Length; i++)
                {
                    Console.Write("args index ");
                    Console.Write(i);
                    Console.Write(" is [");
                    Console.Write(args[i]);
                    Console.WriteLine("]");
                }

                if (args[0].Length > 0)
                {
                    // The directory of args[0] becomes the workspace, so "work/job/run.txt" gives
                    // "work/job"; a bare name with no directory yields an empty string, which
                    // Directory.Exists rejects.
                    workspaceFolderName = Path.GetDirectoryName(args[0]);
                    if (!Directory.Exists(workspaceFolderName))
                    {
                        Console.WriteLine(" *** Error - Workspace folder does not exist!");
                        return;
                    }
                    Console.WriteLine("\n WorkspaceFolder: " + workspaceFolderName);
                    // The log is opened in the workspace before the other arguments are checked,
                    // so the failures below are logged as well.
                    StreamWriter logfile = Tools.OpenFile(workspaceFolderName, "EarthquakeRSA.mlg");
                    logfile.WriteLine("EarthquakeRSA version : " + version);
                    logfile.WriteLine("\n WorkspaceFolder: " + workspaceFolderName);

                    //short name and full path are both acceptable
                    if (args[1].Length > 0)
                    {
                        // Path.Combine with a single argument returns it unchanged, so the name is
                        // first tried as given, either as a full path or relative to the current
                        // directory.
                        string temp = Path.Combine(args[1]);
                        if (File.Exists(temp))
                        {
                            inputFileName = temp;
                            Console.WriteLine("  InputFileName: " + inputFileName);
                            logfile.WriteLine("   InputFileName: " + inputFileName);
                        }
                        else
                        {
                            // Only the input file falls back to a name relative to the workspace;
                            // the eigenvalue, mass and static files must exist as given.
                            temp = Path.Combine(workspaceFolderName, args[1]);
                            if (File.Exists(temp))
                            {
                                inputFileName = temp;
                                Console.WriteLine("  InputFileName: " + inputFileName);
                                logfile.WriteLine("   InputFileName: " + inputFileName);
                            }
                            else
                            {
                                Console.WriteLine(" *** Error - EQK Input file does not exist!");
                                logfile.WriteLine(" *** Error - EQK Input file does not exist!");
                                return;
                            }
                        }
                    }
                    //short name and full path are both acceptable
                    if (args[2].Length > 0)
                    {
                        string temp = Path.Combine(args[2]);
                        if (File.Exists(temp))
                        {
                            eigenvFileName = temp;
                            Console.WriteLine(" EigenvFileName: " + eigenvFileName);
                            logfile.WriteLine("  EigenvFileName: " + eigenvFileName);
                        }
                        else
                        {
                            Console.WriteLine(" *** Error - EigenvFile does not exist!");
                            logfile.WriteLine(" *** Error - EigenvFile does not exist!");
                            return;
                        }
                    }
                    //short name and full path are both acceptable
                    if (args[3].Length > 0)
                    {
                        string temp = Path.Combine(args[3]);
                        if (File.Exists(temp))
                        {
                            massFileName = temp;
                            Console.WriteLine("   MassfileName: " + massFileName);
                            logfile.WriteLine("    MassfileName: " + massFileName);
                        }
                        else
                        {
                            Console.WriteLine(" *** Error - MassFile does not exist!");
                            logfile.WriteLine(" *** Error - MassFile does not exist!");
                            return;
                        }
                    }
                    //short name and full path are both acceptable
                    if (args.Length == 5 && args[4].Length > 0)
                    {
                        string temp = Path.Combine(args[4]);
                        if (File.Exists(temp))
                        {
                            staticFileName = temp;
                            Console.WriteLine(" StaticFileName: " + staticFileName);
                            logfile.WriteLine("  StaticFileName: " + staticFileName);
                        }
                        else
                        {
                            Console.WriteLine(" *** Error - StaticFile does not exist!");
                            logfile.WriteLine(" *** Error - StaticFile does not exist!");
                            return;
                        }
                    }

                    // Driver returns 0 for success; any other value, including the stage status
                    // codes, is reported as an error.
                    if (AnalysisRun.Driver(workspaceFolderName, eigenvFileName, staticFileName, massFileName, inputFileName, logfile) == 0)
                    {
                        Console.WriteLine("End of Analysis.");
                    }
                    else
                    {
                        Console.WriteLine(" *** Error - There was error in Analysis!");
                    }
                }
                else
                {
                    Console.WriteLine(" *** Error - Workspace folder path not available!");
                    return;
                }
            }
            else
            {
                Console.WriteLine(" *** Error - number of Input files not correct!");
            }
        }
    }
}

using System;
using System.IO;
using FramePostProcessing.EarthquakeRSA;
using SINReadAndProcessing;
using Xunit;

// The start tests redirect the console, which the runs of other tests write to.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EarthquakeRSA.Tests
{
    /// <summary>
    /// Runs on scratch copies of the sample workspace (stubs/workspace).
    /// </summary>
    public static class Sample
    {
        /// <summary>A scratch copy of the sample workspace, with the input file's text replaced when given.</summary>
        public static string Workspace(string input = null)
        {
            string folder = Directory.CreateTempSubdirectory("eqk").FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "workspace")))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            if (input != null)
            {
                File.WriteAllText(Path.Combine(folder, "earthquakeRSA.inp"), input);
            }
            return folder;
        }

        /// <summary>Driver on the workspace, as Main calls it, with or without the static file.</summary>
        public static int Run(string folder, bool withStatic)
        {
            return AnalysisRun.Driver(folder, Path.Combine(folder, "R1_eigen.SIN"), withStatic ? Path.Combine(folder, "R1_static.SIN") : "NONE",
                Path.Combine(folder, "M1.SIF"), Path.Combine(folder, "earthquakeRSA.inp"), Tools.OpenFile(folder, "EarthquakeRSA.mlg"));
        }

        public static string Text(string folder, string file)
        {
            return File.ReadAllText(Path.Combine(folder, file));
        }
    }
}

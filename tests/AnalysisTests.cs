/*
 * Runs the earthquake response-spectrum driver on scratch workspaces and checks its printout, log
 * and result files against values worked out by hand from a small three-mode sample. Row pulls one
 * numeric row from the EarthquakeRSA.lis printout and AssertNear compares it to four decimals, so
 * each base-load test only varies the input text given to Sample.Workspace. BaseLoadTests run
 * without the static file and FullRunTests with it, where the EQK case, combinations, member
 * printouts and the static-eigen merge appear.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SINReadAndProcessing;
using Xunit;

namespace EarthquakeRSA.Tests
{
    public class BaseLoadTests
    {
        /// <summary>
        /// Both spectra share the period/value pairs (0.5, 4) and (1, 2) and differ only in the
        /// leading factor, 1.0 for X and 0.5 for Y. Totals' first entry is the X shear of modes 1
        /// and 2 combined as a square root of summed squares: sqrt(3.6² + 0.8²) = sqrt(13.6) ≈
        /// 3.68782.
        /// </summary>
        private const string Spectra = "SPECTRUM X 1.0 0.5 4.0 1.0 2.0\nSPECTRUM Y 0.5 0.5 4.0 1.0 2.0\nPRINT_BASELOAD\n";
        // By hand: mode 1 (X) shear 1.2 + 2.4 = 3.6 and moment 3 x 1.2 + 6 x 2.4 = 18; mode 2 (X)
        // shear 1.6 - 0.8 = 0.8, moment 0; mode 3 (Y) shear 0.9 + 1.8 = 2.7, moment 13.5.
        private static readonly double[] Totals = { 3.68782, 2.7, 0, 13.5, 18, 0 };

        /// <summary>The numbers of the first row under the title that starts with the label.</summary>
        private static double[] Row(string folder, string title, string label)
        {
            // Skips every line before the first one containing the title, then takes the first
            // later line whose first field equals the label and parses the remaining fields. First
            // throws when no such row follows, which fails the test; blank and # lines give no
            // fields through SplitCard and never match.
            return File.ReadLines(Path.Combine(folder, "EarthquakeRSA.lis")).SkipWhile(line => !line.Contains(title))
                .Select(Tools.SplitCard).First(fields => fields.Length > 0 && fields[0] == label).Skip(1).Select(double.Parse).ToArray();
        }

        private static void AssertNear(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                // The third argument rounds both values to four decimal places before comparing,
                // enough for the six significant figures the G6 column format prints.
                Assert.Equal(expected[i], actual[i], 4);
            }
        }

        [Fact]
        public void FourArgumentRunGivesBaseLoads()
        {
            string folder = Sample.Workspace(Spectra + "PRINT_EFFECTIVE_MODAL_MASS\nPRINT_MODAL_LOAD_FACTOR\n");
            Assert.Equal(0, Sample.Run(folder, false));
            AssertNear(Totals, Row(folder, "effective static loads", "TOTAL"));
            // Row "2" of the effective modal mass table is mode 2, and its ten numbers are
            // compared after the leading mode field.
            AssertNear(new[] { 0.5, 0.2, 0, 0, 10, 0, 0, 100, 0, 0 }, Row(folder, "Effective modal mass", "2"));
            AssertNear(new[] { 0.75, 3, 1.5, 0, 0, 0.0128235, 0 }, Row(folder, "Modal load factors", "3"));
        }

        [Fact]
        public void ReactionMethodGivesTheSameTotals()
        {
            // The totals are summed from base reactions instead of effective static loads and must
            // come out the same as in the default method.
            string folder = Sample.Workspace(Spectra + "BASELOAD_METHOD REACTION\n");
            Assert.Equal(0, Sample.Run(folder, false));
            AssertNear(Totals, Row(folder, "sum of base reactions", "TOTAL"));
        }

        [Fact]
        public void CqcAddsModesOfEqualPeriod()
        {
            // Mode 2 given mode 1's period: Sa 2, mode 2's shear 0.8 - 0.4 = 0.4 beside mode 1's 3.6.
            double[] shear = new double[2];
            foreach (string method in new[] { "SRSS", "CQC" })
            {
                string folder = Sample.Workspace("METHOD " + method + "\n" + Spectra);
                string eigen = Path.Combine(folder, "R1_eigen.SIN");
                // The eigen file is rewritten on disk before Run, so the driver reads the changed
                // text in both passes of the loop.
                File.WriteAllText(eigen, File.ReadAllText(eigen).Replace("12.566370614359172", "6.283185307179586"));
                Assert.Equal(0, Sample.Run(folder, false));
                // The first number of the X row is the base shear in X; the slot index keeps SRSS
                // first and CQC second.
                shear[method == "CQC" ? 1 : 0] = Row(folder, "effective static loads", "X")[0];
            }
            // SRSS gives sqrt(3.6² + 0.4²) = sqrt(13.12) ≈ 3.62215, while CQC, whose correlation
            // between equal periods is one, adds the shears to 3.6 + 0.4 = 4.0.
            AssertNear(new[] { 3.62215, 4.0 }, shear);
        }

        [Fact]
        public void SpectrumIsInterpolatedAndConstantOutside()
        {
            InputOptions options = new InputOptions("unused");
            // Read as a factor 2 on the pairs (0.5, 4), (1, 2), (2, 1): period 0.1 lies below the
            // first pair and keeps 4 × 2 = 8, 0.75 is halfway between 4 and 2 giving 3 × 2 = 6,
            // 1.5 gives 1.5 × 2 = 3, and 3.0 past the last pair keeps 1 × 2 = 2.
            options.Spectra[0] = new[] { 2.0, 0.5, 4.0, 1.0, 2.0, 2.0, 1.0 };
            double[] periods = { 0.1, 0.75, 1.5, 3.0 };
            Assert.Equal(new[] { 8.0, 6.0, 3.0, 2.0 }, periods.Select(period => options.SpectralAcceleration(0, period)));
            // Direction 2 has no spectrum set, and its acceleration is zero rather than an error.
            Assert.Equal(0, options.SpectralAcceleration(2, 1.0));
        }

        [Fact]
        public void MassNodeWithoutEigenvectorsFails()
        {
            string folder = Sample.Workspace(Spectra);
            // Adds mass at node 9, which has no eigenvectors, so the driver has to stop with a
            // positive code and a log error.
            File.AppendAllText(Path.Combine(folder, "M1.SIF"), "MASS 9 1 1 1 0 0 0\n");
            Assert.True(Sample.Run(folder, false) > 0);
            Assert.Contains(" *** Error in Mass matrix or Eigenvectors", Sample.Text(folder, "EarthquakeRSA.mlg"));
            // The printout is closed on the early return too: nothing else holds it.
            new FileStream(Path.Combine(folder, "EarthquakeRSA.lis"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }
    }

    public class FullRunTests
    {
        /// <summary>
        /// MODAL_COMBINATION asks the run for the combined EQK case that the member-force test
        /// prints.
        /// </summary>
        private const string Spectra = "SPECTRUM X 1.0 0.5 4.0 1.0 2.0\nSPECTRUM Y 0.5 0.5 4.0 1.0 2.0\nMODAL_COMBINATION\n";

        [Fact]
        public void FiveArgumentRunWritesEqkAndCombination()
        {
            string folder = Sample.Workspace();
            Assert.Equal(0, Sample.Run(folder, true));
            FEModel result = new FEModel(Path.Combine(folder, "R1.SIN"));
            // With the static file, R1.SIN keeps the static cases at ires 1 and 2 and appends EQK
            // and the combination ULS as 3 and 4.
            Assert.Equal(new[] { "DEAD", "LIVE", "EQK", "ULS" }, result.LCNameIRESMap.Keys);
            Assert.Equal(new[] { 1, 2, 3, 4 }, result.LCNameIRESMap.Values);
            double[,] eqk = result.RVFORCES[3][1];
            // The first force row of element 1 in EQK holds the same six numbers as the base-load
            // Totals, shifted one column right.
            Assert.Equal(new[] { 0, 3.68782, 2.7, 0, 13.5, 18 }, Enumerable.Range(0, 6).Select(c => System.Math.Round(eqk[0, c], 5)));
            Assert.Equal(-25, result.RVFORCES[4][1][0, 0]);
            Assert.Equal(21, result.RVFORCES[4][1][0, 5], 9);
            Assert.True(File.Exists(Path.Combine(folder, "EQK_R1.SIF")));
            // No intermediate New_R1 files are left in the workspace after the run.
            Assert.Empty(Directory.GetFiles(folder, "New_R1*"));
        }

        [Fact]
        public void CombinationCasesAreFoundByNameOrNumber()
        {
            string folder = Sample.Workspace();
            FEModel model = new FEModel(Path.Combine(folder, "R1_static.SIN"));
            model.SetLogFile(Tools.OpenFile(folder, "combination.log"));
            // EQK forces for element 1 only: two rows of six, the first running 1 to 6.
            Dictionary<int, double[,]> eqk = new Dictionary<int, double[,]> { [1] = new double[2, 6] { { 1, 2, 3, 4, 5, 6 }, { 0, 0, 0, 0, 0, 0 } } };
            LoadCombination byName = new LoadCombination { Name = "C1", LoadcaseFactor = { ["LIVE"] = 2, ["EQK"] = 1 } };
            LoadCombination byNumber = new LoadCombination { Name = "C2", LoadcaseFactor = { ["2"] = 2, ["EQK"] = 1 } };
            // -19 is twice LIVE's first force of element 1 plus the EQK value 1. The key mode
            // decides whether "LIVE" or "2" names the case; a key of the other kind gives null and
            // a log line.
            Assert.Equal(-19, model.EqkLoadCombination(eqk, byName, "NAME")[1][0, 0]);
            Assert.Equal(-19, model.EqkLoadCombination(eqk, byNumber, "NUMBER")[1][0, 0]);
            Assert.Null(model.EqkLoadCombination(eqk, byNumber, "NAME"));
            Assert.Null(model.EqkLoadCombination(eqk, byName, "NUMBER"));
            Assert.Contains("Load case LIVE of combination C1 not found", Sample.Text(folder, "combination.log"));
        }

        [Fact]
        public void SelectedMemberIsPrintedForSelectedCases()
        {
            // NOPE is not a member of the model, and PRINT_LOADCASE lists EQK before DEAD.
            string folder = Sample.Workspace(Spectra + "PRINT_MEMBER_FORCE LOWER NOPE\nPRINT_LOADCASE EQK DEAD\n");
            Assert.Equal(0, Sample.Run(folder, true));
            string[] lines = File.ReadAllLines(Path.Combine(folder, "EarthquakeRSA.lis"));
            // Keeps the ten-field member force rows and drops the header, whose third field is
            // Element.
            string[][] rows = lines.Select(Tools.SplitCard).Where(fields => fields.Length == 10 && fields[2] != "Element").ToArray();
            // Only LOWER is printed, in the case order given on PRINT_LOADCASE, with rows 1 and 2
            // of element 1 for each case.
            Assert.Equal(new[] { "LOWER EQK 1 1", "LOWER EQK 1 2", "LOWER DEAD 1 1", "LOWER DEAD 1 2" }, rows.Select(fields => string.Join(" ", fields.Take(4))));
            Assert.Equal(new[] { "0", "3.68782", "2.7", "0", "13.5", "18" }, rows[0].Skip(4));
            Assert.Equal("-20", rows[2][4]);
            Assert.Contains("  Member NOPE is not in the model", lines);
        }

        [Fact]
        public void MergeKeepsEveryCaseUnderItsOwnIres()
        {
            string folder = Sample.Workspace("MERGE_STATIC_EIGEN\n");
            Assert.Equal(0, Sample.Run(folder, true));
            FEModel merged = new FEModel(Path.Combine(folder, "mergedFile_R1.SIN"));
            FEModel eigen = new FEModel(Path.Combine(folder, "R1_eigen.SIN"));
            Assert.Equal(new[] { "DEAD", "LIVE", "MODE1", "MODE2", "MODE3" }, merged.LCNameIRESMap.Keys);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, merged.LCNameIRESMap.Values);
            // The merged file renumbers the modes after the static cases, yet MODE2's element 2
            // forces equal those at ires 2 of the eigen file.
            Assert.Equal(eigen.RVFORCES[2][2], merged.RVFORCES[merged.LCNameIRESMap["MODE2"]][2]);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, merged.LCNumberIRESMap.Keys);

            // Without the static file there is nothing to merge, and no merged file is written.
            folder = Sample.Workspace("MERGE_STATIC_EIGEN\n");
            Assert.Equal(0, Sample.Run(folder, false));
            Assert.False(File.Exists(Path.Combine(folder, "mergedFile_R1.SIN")));
        }
    }
}

/*
 * Checks the program start and the input and model readers. Start invokes the assembly's entry
 * point by reflection with the console swapped for a StringWriter, so tests assert on the printed
 * messages and, through Sample.Text, on the EarthquakeRSA.mlg log left in the workspace.
 * InputAndModelTests build InputOptions and FEModel directly on workspace copies and check the
 * values they read and the codes Process returns.
 */
using System;
using System.IO;
using FramePostProcessing.EarthquakeRSA;
using SINReadAndProcessing;
using Xunit;

namespace EarthquakeRSA.Tests
{
    public class StartTests
    {
        /// <summary>Main with these arguments; what it wrote to the console.</summary>
        private static string Start(params string[] args)
        {
            StringWriter console = new StringWriter();
            TextWriter original = Console.Out;
            // Console.Out is global, which is why parallel test runs are turned off for the
            // assembly; the finally block restores it even when Main throws, so later tests do not
            // write into this StringWriter.
            Console.SetOut(console);
            try
            {
                // Main is static, so the target is null; the arguments are wrapped in an object
                // array so they arrive as Main's single string[] parameter.
                typeof(AnalysisRun).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(original);
            }
            return console.ToString();
        }

        private static string[] SampleArguments(string folder)
        {
            // Main takes the folder with a trailing slash and the input name relative to it, then
            // the eigen, mass and static paths, an order unlike Driver's.
            return new[] { folder + "/", "earthquakeRSA.inp", folder + "/R1_eigen.SIN", folder + "/M1.SIF", folder + "/R1_static.SIN" };
        }

        [Fact]
        public void StartRunsTheSampleAndReportsOptionTen()
        {
            string folder = Sample.Workspace("OPTION 10\n");
            // OPTION 10 is refused with an error, yet Main still reaches its closing message.
            string console = Start(SampleArguments(folder));
            Assert.Contains("ERROR: Analysis not supported ...", console);
            Assert.Contains("End of Analysis.", console);
        }

        [Fact]
        public void WrongArgumentsAreReported()
        {
            Assert.Contains(" *** Error - number of Input files not correct!", Start());
            // With no arguments the count is rejected; with four the folder check is reached and
            // reports the nonexistent path.
            Assert.Contains(" *** Error - Workspace folder does not exist!", Start("/no/such/folder/x", "a", "b", "c"));
        }

        [Theory]
        [InlineData(1, " *** Error - EQK Input file does not exist!")]
        [InlineData(2, " *** Error - EigenvFile does not exist!")]
        [InlineData(3, " *** Error - MassFile does not exist!")]
        [InlineData(4, " *** Error - StaticFile does not exist!")]
        public void MissingFileIsReported(int argument, string message)
        {
            string folder = Sample.Workspace();
            string[] args = SampleArguments(folder);
            // Index 1 is the input name, 2 the eigen file, 3 the mass file and 4 the static file;
            // each missing one gets its own message on the console and in the workspace log.
            args[argument] = folder + "/missing";
            Assert.Contains(message, Start(args));
            Assert.Contains(message, Sample.Text(folder, "EarthquakeRSA.mlg"));
        }

        [Fact]
        public void UnusableInputEndsInAnalysisError()
        {
            // DAMPING five cannot be used, so Main reports an analysis error and the log quotes
            // the line.
            string folder = Sample.Workspace("METHOD SRSS\nDAMPING five\n");
            Assert.Contains(" *** Error - There was error in Analysis!", Start(SampleArguments(folder)));
            Assert.Contains("DAMPING five", Sample.Text(folder, "EarthquakeRSA.mlg"));
        }
    }

    public class InputAndModelTests
    {
        private static int Process(string folder, out InputOptions options)
        {
            options = new InputOptions(Path.Combine(folder, "earthquakeRSA.inp"));
            options.SetLogFile(Tools.OpenFile(folder, "input.log"));
            // Process returns 0 when the input is read, 1 when the file is missing and 2 when a
            // line is unusable, as the tests below check.
            return options.Process();
        }

        [Fact]
        public void SampleInputIsRead()
        {
            Assert.Equal(0, Process(Sample.Workspace(), out InputOptions options));
            Assert.Equal("SRSS", options.ModalCombinationMethod);
            Assert.Equal(new[] { 0.5, 0.5, 4.0, 1.0, 2.0 }, options.Spectra[1]);
            Assert.Null(options.Spectra[2]);
            // The sample input turns on modal combination, load combinations and member printing
            // for all members and all load cases.
            Assert.True(options.RunModalCombination && options.LoadCombinationExist && options.PrintMemberForce && options.AllMembers && options.AllLoadcases);
            Assert.Equal(0.5, options.LoadCombinations[0].LoadcaseFactor["LIVE"]);
            Assert.True(options.PrintBaseload && options.PrintEffectModalMass && options.PrintModalLoadFactor && options.MergeStaticEigen);
            Assert.False(options.useFwkBaseLoadMethod);
        }

        [Theory]
        [InlineData("WIND 3")]
        [InlineData("DAMPING five")]
        [InlineData("METHOD ABS")]
        [InlineData("SPECTRUM X 1.0 0.5")]
        [InlineData("LOAD_COMBINATION C1 DEAD")]
        [InlineData("PRINT_MEMBER_FORCE")]
        public void UnusableLineIsLogged(string line)
        {
            // METHOD CQC is valid, so the one line that follows is the only fault and must be
            // quoted in the log.
            string folder = Sample.Workspace("METHOD CQC\n" + line + "\n");
            Assert.Equal(2, Process(folder, out _));
            Assert.Contains(line, Sample.Text(folder, "input.log"));
        }

        [Fact]
        public void MissingInputFileGivesOne()
        {
            string folder = Sample.Workspace();
            File.Delete(Path.Combine(folder, "earthquakeRSA.inp"));
            Assert.Equal(1, Process(folder, out _));
        }

        [Fact]
        public void ModelCardsAreRead()
        {
            FEModel model = new FEModel(Path.Combine(Sample.Workspace(), "R1_eigen.SIN"));
            Assert.Equal("kN, m, t", model.GetForceUnitLabel() + ", " + model.GetLengthUnitLabel() + ", " + model.GetMassUnitLabel());
            // Node 3's third value is 6, and the UPPER concept holds element 2 only.
            Assert.Equal(6, model.Nodes[3][2]);
            Assert.Equal(new[] { 2 }, model.ConceptElements[model.Concept_Name_Id["UPPER"]]);
            Assert.Equal(2, model.LCNameIRESMap["MODE2"]);
            Assert.Equal(3, model.LCNumberIRESMap[3]);
            // Result tables are indexed by ires first, then by element or node.
            Assert.Equal(0.6, model.RDRESREF[3][7]);
            Assert.Equal(236.8705056261446, model.RVFORCES[1][1][1, 5]);
            Assert.Equal(-1, model.RVNODDIS[2][3][0]);
            Assert.Equal(-157.91367041742973, model.RVREACT[2][1][0]);
        }

        [Theory]
        [InlineData(1000, 0.001, "mm", "t", "N")]
        [InlineData(1, 1, "m", "kg", "N")]
        [InlineData(100, 1, "cm", "kg", "?")]
        public void UnitLabelsFollowTheFactors(double length, double mass, string lengthLabel, string massLabel, string forceLabel)
        {
            FEModel model = new FEModel(Path.Combine(Sample.Workspace(), "M1.SIF"));
            // The second entry of UnitFactors picks the length label and the fourth the mass
            // label; cm with kg gives "?" as the force label.
            model.UnitFactors = new[] { 5, length, 1, mass, 1 };
            Assert.Equal(new[] { lengthLabel, massLabel, forceLabel }, new[] { model.GetLengthUnitLabel(), model.GetMassUnitLabel(), model.GetForceUnitLabel() });
        }
    }
}

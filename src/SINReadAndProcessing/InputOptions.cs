/*
 * Reads the keyword-per-line earthquake input file into public option properties and interpolates
 * the response spectra given in it. Process must follow SetLogFile, since it writes its errors to
 * that log. Each non-empty line is split into fields and handed to ProcessLine, which switches on
 * the first field. Any exception there, whether from an unknown keyword, a value outside the
 * allowed set, a number that won't parse or a missing field, stops reading at that line, and
 * options from earlier lines stay set. SpectralAcceleration reads the Spectra arrays that SPECTRUM
 * lines fill.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SINReadAndProcessing
{
    /// <summary>
    /// The options of the earthquake input file (earthquakeRSA.inp).
    /// </summary>
    public class InputOptions
    {
        private readonly string fileName;
        private StreamWriter logFile;
        private bool debug;

        public string ModalCombinationMethod { get; set; } = "SRSS";
        public double DampingRatio { get; set; } = 0.05;
        /// <summary>Per direction X, Y, Z: factor, T1, A1, T2, A2 ...; null when not excited.</summary>
        public double[][] Spectra { get; } = new double[3][];
        public bool RunModalCombination { get; set; }
        public List<LoadCombination> LoadCombinations { get; } = new List<LoadCombination>();
        public bool LoadCombinationExist { get; set; }
        public string LoadCaseNameOption { get; set; } = "NAME";
        public bool PrintMemberForce { get; set; }
        public bool AllMembers { get; set; }
        public List<string> SelectedElement { get; set; } = new List<string>();
        public bool AllLoadcases { get; set; } = true;
        public List<string> SelectedLoadcase { get; set; } = new List<string>();
        public bool PrintBaseload { get; set; }
        public bool PrintEffectModalMass { get; set; }
        public bool PrintModalLoadFactor { get; set; }
        public bool useFwkBaseLoadMethod { get; set; }
        public bool MergeStaticEigen { get; set; }
        public int Option { get; set; }

        public InputOptions(string fileName)
        {
            this.fileName = fileName;
        }

        public void SetLogFile(StreamWriter logFile)
        {
            this.logFile = logFile;
        }

        public void SetDebug(bool debug)
        {
            this.debug = debug;
        }

        /// <summary>
        /// Reads the input file.
        /// </summary>
        /// <returns>0 when read, 1 when it cannot be opened, 2 for a line that cannot be used</returns>
        public int Process()
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fileName);
            }
            catch (Exception e)
            {
                logFile.WriteLine(" *** Error - cannot open input file " + fileName + ": " + e.Message);
                return 1;
            }
            foreach (string line in lines)
            {
                string[] fields = Tools.SplitCard(line);
                if (fields.Length == 0)
                {
                    continue;
                }
                try
                {
                    ProcessLine(fields);
                }
                catch (Exception)
                {
                    logFile.WriteLine(" *** Error - cannot use input line: " + line);
                    return 2;
                }
                // Echoed only after the line has been used, so the debug log lists the lines that
                // were taken.
                if (debug)
                {
                    logFile.WriteLine("  input: " + line);
                }
            }
            // Set after all lines are read, so it counts LOAD_COMBINATION lines from anywhere in
            // the file.
            LoadCombinationExist = LoadCombinations.Count > 0;
            return 0;
        }

        private void ProcessLine(string[] fields)
        {
            switch (fields[0])
            {
                case "METHOD":
                    ModalCombinationMethod = OneOf(fields[1], "SRSS", "CQC");
                    break;
                case "DAMPING":
                    DampingRatio = double.Parse(fields[1]);
                    break;
                case "SPECTRUM":
                    // Fields are the keyword, the direction, the factor, then period/acceleration
                    // pairs, so the count is 3 + 2n: odd and at least 5. For example, "SPECTRUM X
                    // 1.0 0.1 2.5" has 5 fields and stores [1.0, 0.1, 2.5].
                    if (fields.Length < 5 || fields.Length % 2 == 0)
                    {
                        throw new FormatException();
                    }
                    // IndexOf maps X, Y, Z to 0, 1, 2, the direction index used by
                    // SpectralAcceleration; a second line for the same direction replaces the
                    // first.
                    Spectra["XYZ".IndexOf(OneOf(fields[1], "X", "Y", "Z"))] = fields.Skip(2).Select(double.Parse).ToArray();
                    break;
                case "MODAL_COMBINATION":
                    RunModalCombination = true;
                    break;
                case "LOAD_COMBINATION":
                    // Fields are the keyword, the name, then case/factor pairs, so the count is
                    // even and at least 4.
                    if (fields.Length < 4 || fields.Length % 2 == 1)
                    {
                        throw new FormatException();
                    }
                    LoadCombination combination = new LoadCombination { Name = fields[1] };
                    for (int i = 2; i < fields.Length; i += 2)
                    {
                        combination.LoadcaseFactor.Add(fields[i], double.Parse(fields[i + 1]));
                    }
                    LoadCombinations.Add(combination);
                    break;
                case "LOADCASE_NAME_OPTION":
                    LoadCaseNameOption = OneOf(fields[1], "NAME", "NUMBER");
                    break;
                case "PRINT_MEMBER_FORCE":
                    PrintMemberForce = true;
                    // SelectedElement keeps every field after the keyword, so with ALL the list
                    // starts with "ALL".
                    AllMembers = fields[1] == "ALL";
                    SelectedElement = fields.Skip(1).ToList();
                    break;
                case "PRINT_LOADCASE":
                    AllLoadcases = fields[1] == "ALL";
                    SelectedLoadcase = fields.Skip(1).ToList();
                    break;
                case "PRINT_BASELOAD":
                    PrintBaseload = true;
                    break;
                case "PRINT_EFFECTIVE_MODAL_MASS":
                    PrintEffectModalMass = true;
                    break;
                case "PRINT_MODAL_LOAD_FACTOR":
                    PrintModalLoadFactor = true;
                    break;
                case "BASELOAD_METHOD":
                    // REACTION makes CalculateBaseLoads sum MLF times each mode's base reactions;
                    // EFFECTIVE uses mass times eigenvector times Sa.
                    useFwkBaseLoadMethod = OneOf(fields[1], "EFFECTIVE", "REACTION") == "REACTION";
                    break;
                case "MERGE_STATIC_EIGEN":
                    MergeStaticEigen = true;
                    break;
                case "OPTION":
                    Option = int.Parse(fields[1]);
                    break;
                default:
                    throw new FormatException("unknown keyword " + fields[0]);
            }
        }

        private static string OneOf(string value, params string[] allowed)
        {
            // Throws rather than keeping a default, so Process reports the line and returns 2.
            return allowed.Contains(value) ? value : throw new FormatException(value);
        }

        /// <summary>
        /// The spectral acceleration of direction 0, 1, 2 (X, Y, Z) at a period: the factor times
        /// the straight-line interpolation, constant outside the first and last period; 0 for a
        /// direction with no spectrum.
        /// </summary>
        public double SpectralAcceleration(int direction, double period)
        {
            double[] spectrum = Spectra[direction];
            if (spectrum == null)
            {
                return 0;
            }
            // The layout is factor, T1, A1 ... Tn, An, so this is the index of Tn. The periods
            // must ascend for the loop to find the segment that brackets the period.
            int last = spectrum.Length - 2;
            if (period <= spectrum[1])
            {
                // At or below T1 the first acceleration is held.
                return spectrum[0] * spectrum[2];
            }
            // Trace with [2, 0.1, 1, 0.5, 3] and period 0.3: last = 3; at i = 1, 0.3 <= 0.5, t =
            // (0.3 - 0.1) / 0.4 = 0.5, and the result is 2 x (1 + 0.5 x 2) = 4.
            for (int i = 1; i < last; i += 2)
            {
                if (period <= spectrum[i + 2])
                {
                    double t = (period - spectrum[i]) / (spectrum[i + 2] - spectrum[i]);
                    return spectrum[0] * (spectrum[i + 1] + t * (spectrum[i + 3] - spectrum[i + 1]));
                }
            }
            // Beyond Tn the last acceleration An is held.
            return spectrum[0] * spectrum[last + 1];
        }
    }
}

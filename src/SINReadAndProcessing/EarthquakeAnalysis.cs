using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SINReadAndProcessing
{
    /// <summary>
    /// Response spectrum analysis on the eigenvalue model: modal load factors, combined modal
    /// forces, base loads and the new result file.
    /// </summary>
    public class EarthquakeAnalysis : SifAnalysis
    {
        private static readonly string[] Directions = { "X", "Y", "Z", "TOTAL" };
        /// <summary>The RDRESREF records of the modes, in ires order.</summary>
        private List<double[]> modes;
        /// <summary>[mode, direction]</summary>
        private double[,] spectralAccelerations;
        private double[,] modalLoadFactors;
        private Dictionary<int, double[]> mass;
        /// <summary>[X, Y, Z, TOTAL; Fx Fy Fz Mx My Mz]</summary>
        private double[,] baseLoads;
        private readonly Dictionary<int, string> newResultNames = new Dictionary<int, string>();

        /// <summary>Case name to beam end forces of EQK and the load combinations.</summary>
        public IDictionary<string, ElementForces> BeamForces { get; } = new Dictionary<string, ElementForces>();

        private double Period(int mode)
        {
            return 2 * Math.PI / modes[mode][2];
        }

        /// <summary>
        /// Per mode and direction: Sa at the mode's period, and MLF = g x Sa / omega^2.
        /// </summary>
        private void ComputeModalLoadFactors(InputOptions options)
        {
            modes = feModel.RDRESREF.OrderBy(pair => pair.Key).Select(pair => pair.Value).ToList();
            spectralAccelerations = new double[modes.Count, 3];
            modalLoadFactors = new double[modes.Count, 3];
            for (int i = 0; i < modes.Count; i++)
            {
                for (int d = 0; d < 3; d++)
                {
                    spectralAccelerations[i, d] = options.SpectralAcceleration(d, Period(i));
                    modalLoadFactors[i, d] = modes[i][6 + d] * spectralAccelerations[i, d] / (modes[i][2] * modes[i][2]);
                }
            }
        }

        /// <summary>
        /// Combines a response over the modes by SRSS or CQC.
        /// </summary>
        private double CombineModes(Func<int, double> response, InputOptions options)
        {
            double sum = 0;
            for (int i = 0; i < modes.Count; i++)
            {
                for (int j = 0; j < modes.Count; j++)
                {
                    if (i == j)
                    {
                        sum += response(i) * response(i);
                    }
                    else if (options.ModalCombinationMethod == "CQC")
                    {
                        double r = modes[j][2] / modes[i][2];
                        double z = options.DampingRatio;
                        double rho = 8 * z * z * (1 + r) * Math.Pow(r, 1.5) / (Math.Pow(1 - r * r, 2) + 4 * z * z * r * Math.Pow(1 + r, 2));
                        sum += rho * response(i) * response(j);
                    }
                }
            }
            return Math.Sqrt(sum);
        }

        /// <summary>
        /// Combines a response of mode and direction over the modes, for X, Y and Z, and then
        /// over the directions.
        /// </summary>
        /// <returns>X, Y, Z, TOTAL</returns>
        private double[] Combine(Func<int, int, double> response, InputOptions options)
        {
            double[] combined = new double[4];
            for (int d = 0; d < 3; d++)
            {
                combined[d] = CombineModes(i => response(i, d), options);
                combined[3] += combined[d] * combined[d];
            }
            combined[3] = Math.Sqrt(combined[3]);
            return combined;
        }

        /// <summary>
        /// The EQK forces: each element's end forces, MLF x the mode's forces combined.
        /// </summary>
        public IDictionary<int, double[,]> ModalForcesCombination(InputOptions options)
        {
            ComputeModalLoadFactors(options);
            Dictionary<int, double[,]> combined = new Dictionary<int, double[,]>();
            foreach (int element in feModel.RVFORCES[(int)modes[0][0]].Keys)
            {
                combined[element] = new double[2, 6];
                for (int k = 0; k < 12; k++)
                {
                    combined[element][k / 6, k % 6] = Combine((i, d) => modalLoadFactors[i, d] * feModel.RVFORCES[(int)modes[i][0]][element][k / 6, k % 6], options)[3];
                }
            }
            return combined;
        }

        /// <summary>
        /// Reads the mass file and checks that every mode has an eigenvector entry for each mass node.
        /// </summary>
        /// <returns>0 when so, otherwise more than 0 after the reason in the log</returns>
        public int ProcessMassModel(string folder, string massFile)
        {
            try
            {
                mass = new FEModel(Path.Combine(folder, massFile)).Mass;
            }
            catch (Exception e)
            {
                logFile.WriteLine(" *** Error - cannot read mass file " + massFile + ": " + e.Message);
                return 1;
            }
            int failed = 0;
            foreach (int ires in feModel.RDRESREF.Keys)
            {
                if (!feModel.RVNODDIS.TryGetValue(ires, out Dictionary<int, double[]> eigenvector) || !mass.Keys.All(eigenvector.ContainsKey))
                {
                    logFile.WriteLine(" *** Error - mode " + ires + " lacks eigenvectors of the mass nodes");
                    failed++;
                }
            }
            return failed;
        }

        /// <summary>
        /// The force sum of nodal loads times a factor: forces, and moments r x f + m about the origin.
        /// </summary>
        private double[] ForceSum(IDictionary<int, double[]> loads, double factor)
        {
            double[] sum = new double[6];
            foreach (KeyValuePair<int, double[]> load in loads)
            {
                double[] r = feModel.Nodes[load.Key];
                double[] f = load.Value;
                double[] moment = { r[1] * f[2] - r[2] * f[1], r[2] * f[0] - r[0] * f[2], r[0] * f[1] - r[1] * f[0] };
                for (int c = 0; c < 6; c++)
                {
                    sum[c] += factor * (f[c] + (c < 3 ? 0 : moment[c - 3]));
                }
            }
            return sum;
        }

        /// <summary>
        /// Base loads per direction and in total: each mode's force sum of the effective static
        /// loads m x phi x g x Sa, or of MLF x its base reactions, combined.
        /// </summary>
        /// <returns>0, or 1 after a log line when a mode has no reactions</returns>
        public int CalculateBaseLoads(InputOptions options)
        {
            ComputeModalLoadFactors(options);
            double[][][] modeLoads = new double[modes.Count][][];
            for (int i = 0; i < modes.Count; i++)
            {
                int ires = (int)modes[i][0];
                Dictionary<int, double[]> loads;
                if (options.useFwkBaseLoadMethod)
                {
                    if (!feModel.RVREACT.TryGetValue(ires, out loads))
                    {
                        logFile.WriteLine(" *** Error - mode " + ires + " has no reactions");
                        return 1;
                    }
                }
                else
                {
                    Dictionary<int, double[]> eigenvector = feModel.RVNODDIS[ires];
                    loads = mass.ToDictionary(node => node.Key, node => node.Value.Select((m, c) => m * eigenvector[node.Key][c]).ToArray());
                }
                modeLoads[i] = new double[3][];
                for (int d = 0; d < 3; d++)
                {
                    modeLoads[i][d] = ForceSum(loads, options.useFwkBaseLoadMethod ? modalLoadFactors[i, d] : modes[i][6 + d] * spectralAccelerations[i, d]);
                }
            }
            baseLoads = new double[4, 6];
            for (int c = 0; c < 6; c++)
            {
                double[] combined = Combine((i, d) => modeLoads[i][d][c], options);
                for (int row = 0; row < 4; row++)
                {
                    baseLoads[row, c] = combined[row];
                }
            }
            return 0;
        }

        /// <summary>
        /// Per mode: period, effective modal mass g^2 x gmass in X, Y, Z, its share of the total
        /// mass and the running share, in percent.
        /// </summary>
        public void PrintEffModalMass(StreamWriter resultFile)
        {
            double[] total = new double[3];
            double[] running = new double[3];
            foreach (double[] m in mass.Values)
            {
                for (int d = 0; d < 3; d++)
                {
                    total[d] += m[d];
                }
            }
            string unit = " [" + feModel.GetMassUnitLabel() + "]";
            resultFile.WriteLine("\n Effective modal mass");
            resultFile.WriteLine(Tools.Columns("Mode", "Period [s]", "MX" + unit, "MY" + unit, "MZ" + unit, "X %", "Y %", "Z %", "Sum X %", "Sum Y %", "Sum Z %"));
            for (int i = 0; i < modes.Count; i++)
            {
                double[] effective = new double[3];
                double[] share = new double[3];
                for (int d = 0; d < 3; d++)
                {
                    effective[d] = modes[i][6 + d] * modes[i][6 + d] * modes[i][3];
                    share[d] = 100 * effective[d] / total[d];
                    running[d] += share[d];
                }
                resultFile.WriteLine(Tools.Columns(modes[i][0], Period(i), effective[0], effective[1], effective[2], share[0], share[1], share[2], running[0], running[1], running[2]));
            }
        }

        /// <summary>
        /// Per mode: period, Sa and MLF for X, Y, Z.
        /// </summary>
        public void PrintMLF(StreamWriter resultFile)
        {
            string unit = " [" + feModel.GetLengthUnitLabel() + "/s2]";
            resultFile.WriteLine("\n Modal load factors");
            resultFile.WriteLine(Tools.Columns("Mode", "Period [s]", "Sa X" + unit, "Sa Y" + unit, "Sa Z" + unit, "MLF X", "MLF Y", "MLF Z"));
            for (int i = 0; i < modes.Count; i++)
            {
                resultFile.WriteLine(Tools.Columns(modes[i][0], Period(i), spectralAccelerations[i, 0], spectralAccelerations[i, 1], spectralAccelerations[i, 2], modalLoadFactors[i, 0], modalLoadFactors[i, 1], modalLoadFactors[i, 2]));
            }
        }

        public void PrintBaseLoads(StreamWriter resultFile, InputOptions options)
        {
            PrintBaseLoadRows(resultFile, "Base loads, effective static loads, " + options.ModalCombinationMethod);
        }

        public void PrintForceSum(StreamWriter resultFile, InputOptions options)
        {
            PrintBaseLoadRows(resultFile, "Base loads, sum of base reactions, " + options.ModalCombinationMethod);
        }

        private void PrintBaseLoadRows(StreamWriter resultFile, string title)
        {
            string force = " [" + feModel.GetForceUnitLabel() + "]";
            string moment = " [" + feModel.GetForceUnitLabel() + "*" + feModel.GetLengthUnitLabel() + "]";
            resultFile.WriteLine("\n " + title);
            resultFile.WriteLine(Tools.Columns("Direction", "Fx" + force, "Fy" + force, "Fz" + force, "Mx" + moment, "My" + moment, "Mz" + moment));
            for (int row = 0; row < 4; row++)
            {
                resultFile.WriteLine(Tools.Columns(Directions[row], baseLoads[row, 0], baseLoads[row, 1], baseLoads[row, 2], baseLoads[row, 3], baseLoads[row, 4], baseLoads[row, 5]));
            }
        }

        /// <summary>
        /// Writes the static file's cards, then each case of forces under a new ires and lcno,
        /// each one past the highest so far.
        /// </summary>
        /// <param name="loadCombinations">not used: each ElementForces carries its name</param>
        /// <param name="lcNameIresMap">not used: the highest ires is read from the static file</param>
        /// <returns>the new file's full path</returns>
        public string CreateNewResultFile(string folder, string staticFile, string newFile, List<ElementForces> forces, List<LoadCombination> loadCombinations, Dictionary<string, int> lcNameIresMap)
        {
            newResultNames.Clear();
            using (StreamWriter file = Tools.OpenFile(folder, newFile))
            {
                (int ires, int lcno) = HandleResultSinFiles.CopyCards(Path.Combine(folder, staticFile), file);
                foreach (ElementForces caseForces in forces)
                {
                    ires++;
                    lcno++;
                    file.WriteLine("RDRESREF " + ires + " " + lcno + " 0 0 1 1");
                    file.WriteLine("TDRESREF " + ires + " " + caseForces.Name);
                    foreach (KeyValuePair<int, double[,]> element in caseForces.Forces)
                    {
                        file.WriteLine("RVFORCES " + ires + " " + element.Key + " " + String.Join(" ", element.Value.Cast<double>()));
                    }
                    newResultNames[ires] = caseForces.Name;
                }
            }
            return Path.Combine(folder, newFile);
        }

        /// <summary>
        /// Lists ires and name of each case of the new result file.
        /// </summary>
        public void PrintRESNames(StreamWriter resultFile)
        {
            resultFile.WriteLine("\n New result cases");
            resultFile.WriteLine(Tools.Columns("Ires", "Name"));
            foreach (KeyValuePair<int, string> pair in newResultNames)
            {
                resultFile.WriteLine(Tools.Columns(pair.Key, pair.Value));
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SINReadAndProcessing
{
    /// <summary>
    /// A beam model with its results, read from a model or result file (.SIN, .SIF, mass file).
    /// </summary>
    public class FEModel
    {
        private StreamWriter logFile;
        /// <summary>Case name to beam end forces, as printed by PrintMemberForces.</summary>
        private IDictionary<string, ElementForces> beamEndForces = new Dictionary<string, ElementForces>();

        /// <summary>5, then the length, time, mass and temperature factors of the UNITS card.</summary>
        public double[] UnitFactors { get; set; }
        /// <summary>Node to x, y, z (GCOORD).</summary>
        public Dictionary<int, double[]> Nodes { get; } = new Dictionary<int, double[]>();
        public Dictionary<string, int> Concept_Name_Id { get; } = new Dictionary<string, int>();
        /// <summary>Concept id to its elements.</summary>
        public Dictionary<int, List<int>> ConceptElements { get; } = new Dictionary<int, List<int>>();
        public Dictionary<string, int> LCNameIRESMap { get; } = new Dictionary<string, int>();
        public Dictionary<int, int> LCNumberIRESMap { get; } = new Dictionary<int, int>();
        /// <summary>Ires to ires, lcno, omega, gmass, calty, cplx [, gx, gy, gz].</summary>
        public Dictionary<int, double[]> RDRESREF { get; } = new Dictionary<int, double[]>();
        /// <summary>Ires to element to [end, N Vy Vz Mx My Mz].</summary>
        public Dictionary<int, Dictionary<int, double[,]>> RVFORCES { get; } = new Dictionary<int, Dictionary<int, double[,]>>();
        /// <summary>Ires to node to dx dy dz rx ry rz.</summary>
        public Dictionary<int, Dictionary<int, double[]>> RVNODDIS { get; } = new Dictionary<int, Dictionary<int, double[]>>();
        /// <summary>Ires to node to Fx Fy Fz Mx My Mz.</summary>
        public Dictionary<int, Dictionary<int, double[]>> RVREACT { get; } = new Dictionary<int, Dictionary<int, double[]>>();
        /// <summary>Node to mx my mz Ix Iy Iz (MASS).</summary>
        public Dictionary<int, double[]> Mass { get; } = new Dictionary<int, double[]>();

        public FEModel(string fileName)
        {
            foreach (string line in File.ReadLines(fileName))
            {
                string[] f = Tools.SplitCard(line);
                if (f.Length == 0)
                {
                    continue;
                }
                switch (f[0])
                {
                    case "UNITS":
                        UnitFactors = Numbers(f, 1);
                        break;
                    case "GCOORD":
                        Nodes[int.Parse(f[1])] = Numbers(f, 2);
                        break;
                    case "CONCEPT":
                        Concept_Name_Id[f[2]] = int.Parse(f[1]);
                        ConceptElements[int.Parse(f[1])] = f.Skip(3).Select(int.Parse).ToList();
                        break;
                    case "TDRESREF":
                        LCNameIRESMap[f[2]] = int.Parse(f[1]);
                        break;
                    case "RDRESREF":
                        RDRESREF[int.Parse(f[1])] = Numbers(f, 1);
                        LCNumberIRESMap[int.Parse(f[2])] = int.Parse(f[1]);
                        break;
                    case "RVFORCES":
                        double[] values = Numbers(f, 3);
                        double[,] forces = new double[2, 6];
                        for (int k = 0; k < 12; k++)
                        {
                            forces[k / 6, k % 6] = values[k];
                        }
                        Case(RVFORCES, f)[int.Parse(f[2])] = forces;
                        break;
                    case "RVNODDIS":
                        Case(RVNODDIS, f)[int.Parse(f[2])] = Numbers(f, 3);
                        break;
                    case "RVREACT":
                        Case(RVREACT, f)[int.Parse(f[2])] = Numbers(f, 3);
                        break;
                    case "MASS":
                        Mass[int.Parse(f[1])] = Numbers(f, 2);
                        break;
                }
            }
        }

        private static double[] Numbers(string[] fields, int first)
        {
            return fields.Skip(first).Select(double.Parse).ToArray();
        }

        private static Dictionary<int, T> Case<T>(Dictionary<int, Dictionary<int, T>> results, string[] fields)
        {
            int ires = int.Parse(fields[1]);
            if (!results.ContainsKey(ires))
            {
                results[ires] = new Dictionary<int, T>();
            }
            return results[ires];
        }

        public void SetLogFile(StreamWriter logFile)
        {
            this.logFile = logFile;
        }

        public string GetLengthUnitLabel()
        {
            return UnitLabel(UnitFactors[1], (1, "m"), (100, "cm"), (1000, "mm"));
        }

        public string GetMassUnitLabel()
        {
            return UnitLabel(UnitFactors[3], (1, "kg"), (0.001, "t"));
        }

        public string GetForceUnitLabel()
        {
            return UnitLabel(UnitFactors[3] * UnitFactors[1] / (UnitFactors[2] * UnitFactors[2]), (1, "N"), (0.001, "kN"), (0.000001, "MN"));
        }

        private static string UnitLabel(double factor, params (double Factor, string Label)[] units)
        {
            return units.FirstOrDefault(unit => Math.Abs(unit.Factor - factor) <= 1e-9 * unit.Factor).Label ?? "?";
        }

        /// <summary>
        /// The sum of factor x forces of each case of a combination, element by element: EQK is
        /// eqkForces, any other case a static case found by its name or, for the option NUMBER,
        /// its load case number.
        /// </summary>
        /// <returns>null, after a log line, when a case is not found</returns>
        public IDictionary<int, double[,]> EqkLoadCombination(IDictionary<int, double[,]> eqkForces, LoadCombination combination, string loadCaseNameOption)
        {
            Dictionary<int, double[,]> result = new Dictionary<int, double[,]>();
            foreach (KeyValuePair<string, double> pair in combination.LoadcaseFactor)
            {
                IDictionary<int, double[,]> forces = eqkForces;
                if (pair.Key != "EQK")
                {
                    int ires;
                    bool found = loadCaseNameOption == "NUMBER"
                        ? int.TryParse(pair.Key, out int lcno) & LCNumberIRESMap.TryGetValue(lcno, out ires)
                        : LCNameIRESMap.TryGetValue(pair.Key, out ires);
                    if (!found || !RVFORCES.ContainsKey(ires))
                    {
                        logFile.WriteLine(" *** Load case " + pair.Key + " of combination " + combination.Name + " not found");
                        return null;
                    }
                    forces = RVFORCES[ires];
                }
                foreach (KeyValuePair<int, double[,]> element in forces)
                {
                    if (!result.ContainsKey(element.Key))
                    {
                        result[element.Key] = new double[2, 6];
                    }
                    for (int k = 0; k < 12; k++)
                    {
                        result[element.Key][k / 6, k % 6] += pair.Value * element.Value[k / 6, k % 6];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps the model's RVFORCES as case name to ElementForces, for PrintMemberForces.
        /// </summary>
        public void ExtractBeamEndForces()
        {
            beamEndForces = LCNameIRESMap.Where(pair => RVFORCES.ContainsKey(pair.Value))
                .ToDictionary(pair => pair.Key, pair => new ElementForces(pair.Key, RVFORCES[pair.Value]));
        }

        public void SetBeamEndForces(IDictionary<string, ElementForces> beamForces)
        {
            beamEndForces = beamForces;
        }

        /// <summary>
        /// Prints, for each member and each listed case that the model holds, a row for each end
        /// of each element of the member; a member that the model lacks gets one line.
        /// </summary>
        /// <param name="reserved">no meaning; both callers pass false</param>
        public void PrintMemberForces(List<string> members, List<string> cases, bool reserved, StreamWriter resultFile)
        {
            string force = " [" + GetForceUnitLabel() + "]";
            string moment = " [" + GetForceUnitLabel() + "*" + GetLengthUnitLabel() + "]";
            resultFile.WriteLine("\n Member end forces");
            resultFile.WriteLine(Tools.Columns("Member", "Case", "Element", "End", "N" + force, "Vy" + force, "Vz" + force, "Mx" + moment, "My" + moment, "Mz" + moment));
            foreach (string member in members)
            {
                if (!Concept_Name_Id.TryGetValue(member, out int id))
                {
                    resultFile.WriteLine("  Member " + member + " is not in the model");
                    continue;
                }
                foreach (string name in cases)
                {
                    if (!beamEndForces.TryGetValue(name, out ElementForces caseForces))
                    {
                        continue;
                    }
                    foreach (int element in ConceptElements[id].Where(caseForces.Forces.ContainsKey))
                    {
                        double[,] forces = caseForces.Forces[element];
                        for (int end = 0; end < 2; end++)
                        {
                            resultFile.WriteLine(Tools.Columns(member, name, element, end + 1, forces[end, 0], forces[end, 1], forces[end, 2], forces[end, 3], forces[end, 4], forces[end, 5]));
                        }
                    }
                }
            }
        }
    }
}

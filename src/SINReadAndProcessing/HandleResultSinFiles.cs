using System;
using System.IO;

namespace SINReadAndProcessing
{
    /// <summary>
    /// Writes result files from others.
    /// </summary>
    public static class HandleResultSinFiles
    {
        /// <summary>
        /// Writes the static file's cards, then the eigenvalue file's result cards with each ires
        /// and lcno moved past the static file's highest. A missing input file is reported on the
        /// console and nothing is written.
        /// </summary>
        public static void Merge(string folder, string eigenFile, string staticFile, string mergedFile)
        {
            foreach (string file in new[] { eigenFile, staticFile })
            {
                if (!File.Exists(Path.Combine(folder, file)))
                {
                    Console.WriteLine(" *** Error - " + file + " does not exist, nothing merged.");
                    return;
                }
            }
            using (StreamWriter merged = Tools.OpenFile(folder, mergedFile))
            {
                (int iresShift, int lcnoShift) = CopyCards(Path.Combine(folder, staticFile), merged);
                foreach (string line in File.ReadLines(Path.Combine(folder, eigenFile)))
                {
                    string[] fields = Tools.SplitCard(line);
                    if (fields.Length > 1 && (fields[0] == "RDRESREF" || fields[0] == "TDRESREF" || fields[0].StartsWith("RV")))
                    {
                        fields[1] = (int.Parse(fields[1]) + iresShift).ToString();
                        if (fields[0] == "RDRESREF")
                        {
                            fields[2] = (int.Parse(fields[2]) + lcnoShift).ToString();
                        }
                        merged.WriteLine(String.Join(" ", fields));
                    }
                }
            }
        }

        /// <summary>
        /// Copies a result file's lines to a writer.
        /// </summary>
        /// <returns>the highest ires and lcno of its RDRESREF cards, 0 when it has none</returns>
        public static (int Ires, int Lcno) CopyCards(string fileName, StreamWriter to)
        {
            int ires = 0, lcno = 0;
            foreach (string line in File.ReadLines(fileName))
            {
                to.WriteLine(line);
                string[] fields = Tools.SplitCard(line);
                if (fields.Length > 2 && fields[0] == "RDRESREF")
                {
                    ires = Math.Max(ires, int.Parse(fields[1]));
                    lcno = Math.Max(lcno, int.Parse(fields[2]));
                }
            }
            return (ires, lcno);
        }
    }
}

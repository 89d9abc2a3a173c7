using System.Collections.Generic;
using System.IO;

namespace SINReadAndProcessing
{
    /// <summary>
    /// The static model and its load cases.
    /// </summary>
    public class StaticAnalysis : SifAnalysis
    {
        /// <summary>
        /// Lists lcno, ires and name of each static case.
        /// </summary>
        public void PrintLCNames(StreamWriter resultFile)
        {
            resultFile.WriteLine("\n Static load cases");
            resultFile.WriteLine(Tools.Columns("LCNo", "Ires", "Name"));
            foreach (KeyValuePair<string, int> pair in feModel.LCNameIRESMap)
            {
                resultFile.WriteLine(Tools.Columns(feModel.RDRESREF[pair.Value][1], pair.Value, pair.Key));
            }
        }
    }
}

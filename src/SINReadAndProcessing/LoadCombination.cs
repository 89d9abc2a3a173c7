using System.Collections.Generic;

namespace SINReadAndProcessing
{
    /// <summary>
    /// A load combination of the input file: its name and the factor of each load case.
    /// </summary>
    public class LoadCombination
    {
        public string Name { get; set; }
        public Dictionary<string, double> LoadcaseFactor { get; } = new Dictionary<string, double>();
    }
}

using System;
using System.IO;
using System.Linq;

namespace SINReadAndProcessing
{
    /// <summary>
    /// File and text helpers shared by the readers and printouts.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// A new writer on folder/name, AutoFlush on, so every line reaches the file even when
        /// the run returns early.
        /// </summary>
        public static StreamWriter OpenFile(string folder, string name)
        {
            return new StreamWriter(Path.Combine(folder, name)) { AutoFlush = true };
        }

        /// <summary>
        /// The blank-separated fields of a card or input line; none for a blank or # line.
        /// </summary>
        public static string[] SplitCard(string line)
        {
            string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            return fields.Length > 0 && fields[0].StartsWith("#") ? new string[0] : fields;
        }

        /// <summary>
        /// One printout row: each item right-aligned in a 12-character column.
        /// </summary>
        public static string Columns(params object[] items)
        {
            return String.Join(" ", items.Select(item => String.Format("{0, 12:G6}", item)));
        }
    }
}

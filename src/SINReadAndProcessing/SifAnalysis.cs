using System;
using System.IO;

namespace SINReadAndProcessing
{
    /// <summary>
    /// What the static and the earthquake analysis share: the log, and the model they open.
    /// </summary>
    public abstract class SifAnalysis
    {
        protected StreamWriter logFile;
        protected bool debug;
        protected FEModel feModel;

        public void SetLogFile(StreamWriter logFile)
        {
            this.logFile = logFile;
        }

        public void SetDebug(bool debug)
        {
            this.debug = debug;
        }

        /// <returns>0 when the model is read, 1 after a log line when it cannot be read</returns>
        public int OpenSifModel(string folder, string fileName)
        {
            try
            {
                feModel = new FEModel(Path.Combine(folder, fileName));
                return 0;
            }
            catch (Exception e)
            {
                logFile.WriteLine("  *** Error - cannot read " + fileName + ": " + e.Message);
                return 1;
            }
        }

        public FEModel GetFEModel()
        {
            return feModel;
        }
    }
}

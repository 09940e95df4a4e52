/*
 * Implements IChartSource for a file. The constructor passes the filename to LoadData, which only
 * sets TraceSources to a new empty list. Start returns false, Stop returns true and Close does
 * nothing. Frequency has no setter, so it stays at its default of 0.
 */
using System.Collections.Generic;

namespace HQ.PolyChartRunner
{
    /// <summary>
    /// This source is for files.
    /// </summary>
    internal class ChartSource_File : IChartSource
    {
        #region Properties

        public bool RealTimeMode { get; set; }
        public IChartSource.EState State { get; set; }

        public List<TraceSource> TraceSources { get; private set; }

        public int Frequency { get; }

        #endregion

        #region Initializers

        public ChartSource_File(string inFilename)
        {
            LoadData(inFilename);
        }

        private void LoadData(string inFilename)
        {
            TraceSources = new List<TraceSource>();


        }
        #endregion


        #region Implementation

        public void Close()
        {

        }

        public bool Start()
        {
            return false;
        }

        public bool Stop()
        {
            return true;
        }

        #endregion
    }
}

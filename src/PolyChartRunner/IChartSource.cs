/*
 * Chart data source contract exposing trace sources, sampling frequency and lifecycle state, with
 * start, stop and close controls.
 */
using System.Collections.Generic;

namespace HQ.PolyChartRunner
{
    public interface IChartSource
    {
        List<TraceSource> TraceSources { get; }

        EState State { get; set; }
        int Frequency { get; }

        bool Start();

        bool Stop();

        void Close();

        /// <summary>
        /// Enum nested in the interface, so it is referenced as IChartSource.EState.
        /// </summary>
        public enum EState { Setup, Ready, Running, Stopped, Error };
    }
}

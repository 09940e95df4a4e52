/*
 * Generates a demo signal for the chart. After Start, a timer calls Tick every Frequency
 * milliseconds (30). Tick samples a sine wave scaled to ±100, stamps it with the seconds elapsed
 * since Start, and appends that same sample to every trace source. Stop and Close dispose the
 * timer and mark the source Stopped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Timer = System.Threading.Timer;

namespace HQ.PolyChartRunner;

class ChartSource_Demo : IChartSource
{
    public IChartSource.EState State { get; set; }
    public int Frequency { get; }
    public List<TraceSource> TraceSources { get; }

    private Timer? mTimer;
    private double mAngle = -Math.PI;
    private TimeSpan mStart;

    public ChartSource_Demo(string[] inSources)
    {
        Frequency = 30;
        TraceSources = new List<TraceSource>();
        foreach (var src in inSources)
        {
            TraceSource trace = new TraceSource(src);
            TraceSources.Add(trace);
        }

        State = IChartSource.EState.Ready;
    }

    private void Tick(object? state)
    {
        // Truncated toward zero, so samples range from -100 to 100.
        Int64 sine = (Int64)(Math.Sin(mAngle) * 100);
        double time = (DateTime.Now.TimeOfDay - mStart).TotalSeconds;

        // Starting at -π and stepping 1/π, the angle reaches π after 20 ticks (2π² ≈ 19.7), so one
        // cycle takes about 0.6 s at 30 ms.
        mAngle += (1 / Math.PI);
        if (mAngle >= Math.PI)
        {
            mAngle = -Math.PI;
        }

        foreach (var trace in TraceSources)
        {
            trace.Add(time, sine);
        }
    }

    public void Close()
    {
        Stop();
    }

    public bool Start()
    {
        mStart = DateTime.Now.TimeOfDay;
        // A due time of 0 makes the first Tick run at once, then every Frequency ms on a
        // thread-pool thread.
        mTimer = new Timer(Tick, null, 0, Frequency);
        State = IChartSource.EState.Running;
        return true;
    }

    public bool Stop()
    {
        mTimer?.Dispose();
        mTimer = null;
        State = IChartSource.EState.Stopped;
        return true;
    }
}

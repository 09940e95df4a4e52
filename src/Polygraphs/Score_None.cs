namespace HQ.Polygraphs
{
    /// <summary>
    /// A way of scoring the charts of a chart run.
    /// </summary>
    public interface IScoreMethod
    {
    }

    /// <summary>
    /// The chart run is not scored.
    /// </summary>
    public class Score_None : IScoreMethod
    {
    }
}

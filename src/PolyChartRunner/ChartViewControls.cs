using System.Windows.Forms;

namespace HQ.PolyChartRunner
{
    /// <summary>
    /// The panel beside the chart view in the chart runner.
    /// </summary>
    public class ChartViewControls : UserControl
    {
    }
}

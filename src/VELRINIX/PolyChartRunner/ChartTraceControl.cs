/*
 * A user control whose Paint handler fills its whole drawing surface with white on every repaint.
 */
namespace HQ.PolyChartRunner
{
    public partial class ChartTraceControl : System.Windows.Forms.UserControl
    {
        public ChartTraceControl()
        {
            InitializeComponent();
        }

        private void ChartTraceControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            e.Graphics.Clear(System.Drawing.Color.White);


        }
    }
}

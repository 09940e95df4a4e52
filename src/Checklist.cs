/*
 * Window for checklists; InitializeComponent applies its designer layout and resources.
 */
using System.Windows.Forms;

namespace HQ
{
    public partial class Checklist : Form
    {
        public Checklist()
        {
            InitializeComponent();
        }
    }
}

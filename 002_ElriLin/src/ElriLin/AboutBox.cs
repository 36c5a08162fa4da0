using System.Windows.Forms;

namespace ElriLin
{
    /// <summary>
    /// About the add-in: its version and what it does.
    /// </summary>
    public partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();
            labelVersion.Text = "Excel Addin " + Globals.ExcelAddinVersion;
        }
    }
}

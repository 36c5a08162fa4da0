using System.Windows.Forms;

namespace ElriLin
{
    /// <summary>
    /// Window for the add-in's messages.
    /// </summary>
    public partial class FormMessages : Form
    {
        public FormMessages()
        {
            InitializeComponent();
        }
    }
}

using System;
using System.Windows.Forms;

namespace ElriLin
{
    /// <summary>
    /// Shows the API calls (method and URL) that the add-in made, newest last.
    /// </summary>
    public partial class FormAPI : Form
    {
        public FormAPI()
        {
            InitializeComponent();
        }

        private void FormAPI_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible) return;
            lock (RestClientInterface.History)
                textBoxAPI.Lines = RestClientInterface.History.ToArray();
        }
    }
}

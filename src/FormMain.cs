using System.Windows.Forms;

namespace velnoTro
{
    /// <summary>
    /// The main window; its title shows the program's name and the version Main resolved.
    /// </summary>
    public partial class FormMain : Form
    {
        public FormMain()
        {
            InitializeComponent();
            this.Text = "velnoTro " + cCore.currentVersion;
        }
    }
}

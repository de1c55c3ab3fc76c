using System.Windows.Forms;

namespace SFP_GUI
{
    /// <summary>
    /// A WinForms control for a WindowsFormsHost: one DataGridView that fills it.
    /// </summary>
    public class DataGridViewUserControl : UserControl
    {
        public DataGridView DataGridView { get; } = new DataGridView { Dock = DockStyle.Fill };

        public DataGridViewUserControl()
        {
            Controls.Add(DataGridView);
        }
    }
}

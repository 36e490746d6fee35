using System;
using System.Windows.Forms;

namespace PrtFrontEnd
{
    static class Program
    {
        /// <summary>
        /// Asks for a data group, then shows its report in a read-only grid.
        /// </summary>
        [STAThread]
        static void Main()
        {
            DB.Load_CNSTR();
            DataGroupForm _DataGroupForm = new DataGroupForm();
            _DataGroupForm.ShowDialog();
            if (_DataGroupForm._IsOK)
            {
                Form _ReportForm = new Form();
                _ReportForm.Text = _DataGroupForm.DataGroup;
                DataGridView _Grid = new DataGridView();
                _Grid.Dock = DockStyle.Fill;
                _Grid.ReadOnly = true;
                _Grid.DataSource = ReportItem.List(_DataGroupForm.DataGroup);
                _ReportForm.Controls.Add(_Grid);
                Application.Run(_ReportForm);
            }
        }
    }
}

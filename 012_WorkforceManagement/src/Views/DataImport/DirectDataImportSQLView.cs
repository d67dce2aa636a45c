using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.DataImport
{
    /// <summary>
    /// The query of a direct database import, beside the column names that its results are read by
    /// (a double-click puts one into the query); Save keeps the query for the next imports.
    /// </summary>
    public class DirectDataImportSQLView : Form, IDirectDataImportSQLView
    {
        private readonly TextBox sql = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsReturn = true, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f) };
        private readonly ListBox aliases = new ListBox { Dock = DockStyle.Right, Width = 170 };
        private readonly Button save = new Button { Text = "Save", Enabled = false };
        private DataImportPresenter presenter;
        private bool updating;

        public DirectDataImportSQLView()
        {
            Text = "Direct Database Import SQL";
            ClientSize = new Size(760, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { close, save });
            Controls.Add(sql);
            Controls.Add(aliases);
            Controls.Add(buttons);
            CancelButton = close;

            sql.TextChanged += (s, e) => { if (!updating) RequiresSave = true; };
            aliases.DoubleClick += (s, e) =>
            {
                if (aliases.SelectedItem != null)
                {
                    sql.SelectedText = aliases.SelectedItem.ToString();
                    sql.Focus();
                }
            };
            save.Click += (s, e) =>
            {
                presenter.SQL = sql.Text;
                presenter.SaveSQL();
            };
        }

        public bool RequiresSave
        {
            get { return save.Enabled; }
            set { save.Enabled = value; }
        }

        public string SQL
        {
            get { return sql.Text; }
            set
            {
                updating = true;
                try
                {
                    sql.Text = value;
                }
                finally
                {
                    updating = false;
                }
            }
        }

        public void AttachPresenter(DataImportPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void Display()
        {
            ShowDialog();
        }

        public void ClearColumnAliasList()
        {
            aliases.Items.Clear();
        }

        public void AddColumnAlias(string alias)
        {
            aliases.Items.Add(alias);
        }
    }
}

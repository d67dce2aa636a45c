using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Workforce.Views.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Settings
{
    /// <summary>
    /// The site settings: a list of the settings by group (or by name), and below it the editor of
    /// the selected setting, as its editor type asks (a check box, a list to choose from, a colour, a
    /// file, a custom editor, or text). Each change goes to the presenter as it is made; OK saves
    /// them, Cancel forgets them.
    /// </summary>
    public class ConfigurationView : Form, IConfigurationView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private readonly RadioButton byGroup = new RadioButton { Text = "By group", AutoSize = true, Checked = true };
        private readonly RadioButton byName = new RadioButton { Text = "Alphabetical", AutoSize = true };
        private readonly Label description = new Label { AutoSize = true, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold), Margin = new Padding(0, 6, 8, 0) };
        private readonly CheckBox check = new CheckBox { AutoSize = true };
        private readonly TextBox text = new TextBox { Width = 300 };
        private readonly ComboBox lookup = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
        private readonly Button browse = new Button { Text = "Browse..." };
        private readonly Button colour = new Button { Text = "Colour..." };
        private readonly Button custom = new Button { Text = "Edit..." };
        private readonly FlowLayoutPanel editor = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, Padding = new Padding(8, 6, 8, 0) };
        private readonly Button ok = new Button { Text = "OK" };
        private readonly List<PropertyGroup> groups = new List<PropertyGroup>();
        private ConfigurationPresenter presenter;
        private Property selected;
        private bool allowEdit = true;
        private bool showing;

        public ConfigurationView()
        {
            Text = "Settings";
            ClientSize = new Size(720, 520);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Setting", 340);
            list.Columns.Add("Value", 340);

            var order = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30, Padding = new Padding(8, 4, 8, 0) };
            order.Controls.AddRange(new Control[] { byGroup, byName });

            editor.Controls.AddRange(new Control[] { description, check, text, lookup, browse, colour, custom });

            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(list);
            Controls.Add(order);
            Controls.Add(editor);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            byGroup.CheckedChanged += (s, e) => { if (byGroup.Checked) presenter?.Group(); };
            byName.CheckedChanged += (s, e) => { if (byName.Checked) presenter?.SortAlphabetically(); };
            list.SelectedIndexChanged += (s, e) => ShowEditor();
            check.CheckedChanged += (s, e) => Commit(check.Checked ? "True" : "False");
            lookup.SelectionChangeCommitted += (s, e) => Commit((string)lookup.SelectedItem);
            text.Validated += (s, e) => { if (selected != null && text.Text != selected.Value) Commit(text.Text); };
            browse.Click += OnBrowse;
            colour.Click += OnColour;
            custom.Click += OnCustom;
            ok.Click += OnOk;
            cancel.Click += (s, e) => presenter?.Cancel();
            ShowEditor();
        }

        public bool RequiresRefresh { get; set; }

        public bool AllowEdit
        {
            get { return allowEdit; }
            set
            {
                allowEdit = value;
                ok.Enabled = value;
                ShowEditor();
            }
        }

        public void AttachPresenter(ConfigurationPresenter presenter)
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

        public void AddPropertyGroup(PropertyGroup group)
        {
            groups.Add(group);
            var listGroup = new ListViewGroup(group.Name, group.Name);
            list.Groups.Add(listGroup);
            foreach (Property property in group.Properties)
            {
                var row = new ListViewItem(property.Description, listGroup) { Tag = property, UseItemStyleForSubItems = false };
                row.SubItems.Add(string.Empty);
                ShowValue(row, property, ValueText(property));
                list.Items.Add(row);
            }
        }

        public PropertyGroup RetrieveSelectedGroup()
        {
            return selected == null ? null : selected.PropertyGroup;
        }

        public void DisplayValidationError(string errorMessage)
        {
            MessageBox.Show(this, errorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The settings under their groups, in the order of the groups and of their settings.
        /// </summary>
        public void Group()
        {
            list.BeginUpdate();
            list.ListViewItemSorter = null;
            var rows = list.Items.Cast<ListViewItem>().ToList();
            list.Items.Clear();
            foreach (PropertyGroup group in groups)
            {
                foreach (ListViewItem row in rows.Where(o => ((Property)o.Tag).PropertyGroup == group))
                {
                    row.Group = list.Groups[group.Name];
                    list.Items.Add(row);
                }
            }

            list.ShowGroups = true;
            list.EndUpdate();
        }

        /// <summary>
        /// All the settings in one list by name.
        /// </summary>
        public void AlphaSort()
        {
            list.BeginUpdate();
            list.ShowGroups = false;
            list.ListViewItemSorter = Comparer<ListViewItem>.Create((a, b) => string.Compare(a.Text, b.Text, StringComparison.CurrentCultureIgnoreCase));
            list.Sort();
            list.EndUpdate();
        }

        public void Clear()
        {
            groups.Clear();
            list.Items.Clear();
            list.Groups.Clear();
            selected = null;
            ShowEditor();
        }

        private ListViewItem SelectedRow
        {
            get { return list.SelectedItems.Count == 0 ? null : list.SelectedItems[0]; }
        }

        /// <summary>
        /// The editor of the selected setting: only the controls its editor type uses.
        /// </summary>
        private void ShowEditor()
        {
            showing = true;
            try
            {
                ListViewItem row = SelectedRow;
                selected = row == null ? null : (Property)row.Tag;
                PropertyEditorType type = selected == null ? PropertyEditorType.None : selected.PropertyEditor;

                description.Text = selected == null ? "Select a setting to change it" : selected.Description;
                check.Visible = type == PropertyEditorType.Boolean;
                lookup.Visible = type == PropertyEditorType.Lookup || type == PropertyEditorType.DatabaseLookup;
                colour.Visible = type == PropertyEditorType.Colour;
                custom.Visible = type == PropertyEditorType.Custom;
                browse.Visible = type == PropertyEditorType.FileLookup;
                text.Visible = type == PropertyEditorType.String || type == PropertyEditorType.Integer || type == PropertyEditorType.Currency
                    || type == PropertyEditorType.Date || type == PropertyEditorType.DateTime || type == PropertyEditorType.FileLookup;
                editor.Enabled = allowEdit;

                if (selected == null)
                {
                    return;
                }

                check.Checked = string.Equals(selected.Value, "True", StringComparison.OrdinalIgnoreCase);
                text.PasswordChar = selected.PasswordChar;
                text.Text = selected.Value;
                lookup.Items.Clear();
                foreach (string value in selected.LookupTable.Values)
                {
                    lookup.Items.Add(value);
                }

                lookup.SelectedItem = ValueText(selected);
            }
            finally
            {
                showing = false;
            }
        }

        /// <summary>
        /// Hands the new value of the selected setting to the presenter and shows what it made of
        /// it.
        /// </summary>
        private void Commit(string value)
        {
            ListViewItem row = SelectedRow;
            if (showing || presenter == null || selected == null || row == null || row.Tag != selected)
            {
                return;
            }

            string shown = presenter.SetPropertyValue(selected, value);
            ShowValue(row, selected, shown.Length == 0 ? ValueText(selected) : shown);
            ShowEditor();
        }

        /// <summary>
        /// The value as the list shows it: a lookup's text for its key, a password hidden.
        /// </summary>
        private static string ValueText(Property property)
        {
            string value = property.Value ?? string.Empty;
            if ((property.PropertyEditor == PropertyEditorType.Lookup || property.PropertyEditor == PropertyEditorType.DatabaseLookup)
                && property.LookupTable.ContainsKey(value))
            {
                return property.LookupTable[value];
            }

            return value;
        }

        private static void ShowValue(ListViewItem row, Property property, string value)
        {
            ListViewItem.ListViewSubItem cell = row.SubItems[1];
            cell.Text = property.PasswordChar != '\0' && value.Length != 0 ? new string(property.PasswordChar, 8) : value;
            cell.BackColor = row.BackColor;
            int argb;
            if (property.PropertyEditor == PropertyEditorType.Colour && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out argb))
            {
                cell.BackColor = Color.FromArgb(argb);
                cell.Text = string.Empty;
            }
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { CheckFileExists = false, FileName = text.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    text.Text = dialog.FileName;
                    Commit(dialog.FileName);
                }
            }
        }

        private void OnColour(object sender, EventArgs e)
        {
            int argb;
            int.TryParse(selected.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out argb);
            using (var dialog = new ColorDialog { Color = Color.FromArgb(argb), FullOpen = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Commit(dialog.Color.ToArgb().ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        private void OnCustom(object sender, EventArgs e)
        {
            // An editor that keeps its own data (the report batches) has no setting to take a value.
            if (selected.CustomEditor != null && selected.CustomEditor.Display() && !string.IsNullOrEmpty(selected.ConfigKey))
            {
                Commit(selected.CustomEditor.DisplayValue);
            }
        }

        private void OnOk(object sender, EventArgs e)
        {
            if (presenter == null || presenter.Save())
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.WorkingHoursSetup
{
    /// <summary>
    /// The day categories of the working hours (normal, part day, RDO and the site's own): their
    /// description, colour and image; add, change and delete, saved together.
    /// </summary>
    public class WorkingHoursCategoriesView : Form, IWorkingHoursCategoriesView
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Left = 12, Top = 12, Width = 300, Height = 300, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left };
        private readonly TextBox description = new TextBox { Left = 330, Top = 32, Width = 230 };
        private readonly Button colour = new Button { Text = "Colour...", Left = 330, Top = 65, Width = 110 };
        private readonly PictureBox image = new PictureBox { Left = 330, Top = 100, Width = 120, Height = 120, BorderStyle = BorderStyle.FixedSingle, SizeMode = PictureBoxSizeMode.Zoom };
        private readonly Button chooseImage = new Button { Text = "Image...", Left = 460, Top = 100, Width = 100 };
        private readonly Button removeImage = new Button { Text = "Remove image", Left = 460, Top = 130, Width = 100 };
        private readonly Button add = new Button { Text = "Add", Left = 12, Top = 320, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        private readonly Button delete = new Button { Text = "Delete", Left = 92, Top = 320, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        private readonly Button save = new Button { Text = "Save", Left = 330, Top = 320, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private WorkingHoursCategoriesPresenter presenter;
        private bool isEditEnabled = true;
        private bool isDeleteEnabled = true;
        private WorkingHoursCategory shown;
        private bool requiresSave;

        public WorkingHoursCategoriesView()
        {
            Text = "Working Hours Categories";
            ClientSize = new Size(580, 355);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.Columns.Add("Description", 220);
            list.Columns.Add("Colour", 60);

            var ok = new Button { Text = "OK", Left = 410, Top = 320, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var cancel = new Button { Text = "Cancel", Left = 490, Top = 320, Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, CausesValidation = false };
            Controls.AddRange(new Control[]
            {
                list,
                new Label { Text = "Description", Left = 330, Top = 12, Width = 230 }, description,
                colour, image, chooseImage, removeImage,
                add, delete, save, ok, cancel
            });
            CancelButton = cancel;

            list.SelectedIndexChanged += (s, e) =>
            {
                CommitDescription();
                var selected = Selected;
                shown = selected;
                description.Text = selected == null ? string.Empty : selected.Description;
                if (selected != null)
                {
                    presenter.ChangeSelection(selected);
                }
                else
                {
                    ClearImage();
                }

                EnableButtons();
            };
            description.Validating += (s, e) => CommitDescription();
            colour.Click += OnColour;
            chooseImage.Click += OnChooseImage;
            removeImage.Click += (s, e) => { if (Selected != null) presenter.RemoveImage(Selected); };
            add.Click += (s, e) =>
            {
                presenter.NewCategory();
                list.Items[list.Items.Count - 1].Selected = true;
                description.Focus();
            };
            delete.Click += OnDelete;
            save.Click += (s, e) =>
            {
                CommitDescription();
                presenter.Save();
            };
            ok.Click += (s, e) =>
            {
                CommitDescription();
                if (requiresSave)
                {
                    presenter.Save();
                }

                if (!requiresSave)
                {
                    DialogResult = DialogResult.OK;
                }
            };
            cancel.Click += (s, e) =>
            {
                presenter.Cancel();
                DialogResult = DialogResult.Cancel;
            };
            EnableButtons();
        }

        public bool IsDeleteEnabled
        {
            get { return isDeleteEnabled; }
            set { isDeleteEnabled = value; EnableButtons(); }
        }

        public bool IsEditEnabled
        {
            get { return isEditEnabled; }
            set { isEditEnabled = value; EnableButtons(); }
        }

        public bool IsAddEnabled
        {
            get { return add.Enabled; }
            set { add.Enabled = value; }
        }

        public bool RequiresSave
        {
            get { return requiresSave; }
            set { requiresSave = value; save.Enabled = value; }
        }

        public void AttachPresenter(WorkingHoursCategoriesPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public void BeginUpdate()
        {
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
        }

        public void Clear()
        {
            shown = null;
            list.Items.Clear();
            description.Text = string.Empty;
            ClearImage();
        }

        public void AddCategory(WorkingHoursCategory category)
        {
            var row = new ListViewItem { Tag = category, UseItemStyleForSubItems = false };
            row.SubItems.Add(string.Empty);
            Show(row, category);
            list.Items.Add(row);
        }

        public void UpdateCategory(WorkingHoursCategory category)
        {
            var row = list.Items.Cast<ListViewItem>().FirstOrDefault(o => o.Tag == category);
            if (row != null)
            {
                Show(row, category);
            }
        }

        public void ClearImage()
        {
            image.Image = null;
        }

        public void UpdateImage(Image image)
        {
            this.image.Image = image;
        }

        public void ValidationError(string message, string caption)
        {
            MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        private WorkingHoursCategory Selected
        {
            get { return list.SelectedItems.Count == 0 ? null : (WorkingHoursCategory)list.SelectedItems[0].Tag; }
        }

        private static void Show(ListViewItem row, WorkingHoursCategory category)
        {
            row.Text = category.Description;
            row.SubItems[1].BackColor = Color.FromArgb(category.Colour);
        }

        private void EnableButtons()
        {
            bool selected = Selected != null;
            description.Enabled = colour.Enabled = chooseImage.Enabled = removeImage.Enabled = isEditEnabled && selected;
            delete.Enabled = isDeleteEnabled && selected;
        }

        /// <summary>
        /// Hands a changed description of the category shown to the presenter, and shows the
        /// description that the category then has.
        /// </summary>
        private void CommitDescription()
        {
            if (shown != null && presenter != null && description.Text != shown.Description)
            {
                presenter.UpdateDescription(shown, description.Text);
                description.Text = shown.Description;
            }
        }

        private void OnColour(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null)
            {
                return;
            }

            using (var dialog = new ColorDialog { Color = Color.FromArgb(selected.Colour) })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    presenter.UpdateColour(selected, dialog.Color.ToArgb());
                }
            }
        }

        private void OnChooseImage(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected == null)
            {
                return;
            }

            using (var picker = IoC.Resolve<ImageSelectPresenter>())
            {
                var chosen = picker.Display(selected.ImageId);
                if (chosen == null)
                {
                    return;
                }

                if (chosen.Id == Guid.Empty)
                {
                    presenter.RemoveImage(selected);
                }
                else
                {
                    presenter.UpdateImage(selected, chosen);
                }
            }
        }

        private void OnDelete(object sender, EventArgs e)
        {
            var selected = Selected;
            if (selected != null &&
                MessageBox.Show(this, "Delete the category '" + selected.Description + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes &&
                presenter.RemoveCategory(selected))
            {
                list.Items.Remove(list.SelectedItems[0]);
            }
        }
    }
}

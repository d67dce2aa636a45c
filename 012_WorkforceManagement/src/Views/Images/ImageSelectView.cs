using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Images
{
    /// <summary>
    /// The images kept in the database, to pick one (or none); a picture file is added to them with
    /// Upload.
    /// </summary>
    public class ImageSelectView : Form, IImageSelectView
    {
        private readonly ImageList thumbnails = new ImageList { ImageSize = new Size(64, 64), ColorDepth = ColorDepth.Depth32Bit };
        private readonly ListView list = new ListView { View = View.LargeIcon, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        private ImageSelectPresenter presenter;

        public ImageSelectView()
        {
            Text = "Select Image";
            ClientSize = new Size(520, 380);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            list.LargeImageList = thumbnails;

            var upload = new Button { Text = "Upload..." };
            var none = new Button { Text = "No Image" };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok, none, upload });
            Controls.Add(list);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            list.SelectedIndexChanged += (s, e) => OnSelected();
            list.DoubleClick += (s, e) => { if (list.SelectedItems.Count != 0) { DialogResult = DialogResult.OK; } };
            upload.Click += OnUpload;
            none.Click += (s, e) => list.SelectedItems.Clear();
        }

        public void AttachPresenter(ImageSelectPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void AddImage(DBImage image)
        {
            string key = image.Id.ToString();
            if (image.ImageData != null)
            {
                thumbnails.Images.Add(key, image.ImageData);
            }

            list.Items.Add(new ListViewItem(string.Empty, key) { Tag = image });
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
            list.Items.Clear();
            thumbnails.Images.Clear();
        }

        public void RefreshList()
        {
            list.Refresh();
        }

        public void SelectImage(Guid id)
        {
            ListViewItem row = list.Items.Cast<ListViewItem>().FirstOrDefault(o => ((DBImage)o.Tag).Id == id);
            if (row != null)
            {
                row.Selected = true;
                row.EnsureVisible();
            }
        }

        /// <summary>
        /// The presenter keeps the picture chosen, with its id as its Tag.
        /// </summary>
        private void OnSelected()
        {
            if (presenter == null)
            {
                return;
            }

            DBImage image = list.SelectedItems.Count == 0 ? null : (DBImage)list.SelectedItems[0].Tag;
            if (image == null || image.ImageData == null)
            {
                presenter.DeselectImage();
            }
            else
            {
                image.ImageData.Tag = image.Id;
                presenter.SelectImage(image.ImageData);
            }
        }

        private void OnUpload(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "Pictures (*.png;*.jpg;*.jpeg;*.gif;*.bmp)|*.png;*.jpg;*.jpeg;*.gif;*.bmp|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                Image picture;
                try
                {
                    using (var file = Image.FromFile(dialog.FileName))
                    {
                        picture = new Bitmap(file);
                    }
                }
                catch (Exception ex) when (ex is OutOfMemoryException || ex is IOException || ex is ArgumentException)
                {
                    MessageBox.Show(this, "The file '" + dialog.FileName + "' is not a picture.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                presenter.UploadImage(picture);
            }
        }
    }
}

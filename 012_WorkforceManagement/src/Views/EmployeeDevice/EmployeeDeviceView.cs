using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeDevice
{
    /// <summary>
    /// The FaceID kiosk to read an employee's details from: the site, its FaceID kiosks with the
    /// address of the one chosen, and the employee's user number on the device.
    /// </summary>
    public class EmployeeDeviceView : Form, IEmployeeDeviceView
    {
        private readonly ComboBox sites = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 240 };
        private readonly ComboBox devices = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 240 };
        private readonly Label ipAddress = new Label { AutoSize = true, MinimumSize = new Size(120, 20) };
        private readonly TextBox faceId = new TextBox { Width = 100 };
        private EmployeeDevicePresenter presenter;

        public EmployeeDeviceView()
        {
            Text = "Employee Kiosk";
            ClientSize = new Size(400, 190);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
            Add(fields, "Site", sites);
            Add(fields, "Kiosk", devices);
            Add(fields, "IP address", ipAddress);
            Add(fields, "User number", faceId);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            sites.SelectedIndexChanged += OnSiteChanged;
            devices.SelectedIndexChanged += OnDeviceChanged;
        }

        public string IPAddress
        {
            get { return ipAddress.Text; }
            set { ipAddress.Text = value; }
        }

        public string FaceId
        {
            get { return faceId.Text; }
            set { faceId.Text = value; }
        }

        public void AttachPresenter(EmployeeDevicePresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void InitialiseSites(IEnumerable<Area> siteList)
        {
            sites.Items.Clear();
            foreach (Area site in siteList)
            {
                sites.Items.Add(site);
            }
        }

        public void InitialiseDevices(IEnumerable<Kiosk> kioskList)
        {
            devices.Items.Clear();
            foreach (Kiosk kiosk in kioskList)
            {
                devices.Items.Add(kiosk);
            }

            IPAddress = string.Empty;
        }

        private static void Add(TableLayoutPanel fields, string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        private void OnSiteChanged(object sender, EventArgs e)
        {
            var site = sites.SelectedItem as Area;
            if (presenter != null && site != null)
            {
                presenter.SiteId = site.Id;
                presenter.DeviceId = Guid.Empty;
                presenter.InitialiseKioskList();
            }
        }

        private void OnDeviceChanged(object sender, EventArgs e)
        {
            var kiosk = devices.SelectedItem as Kiosk;
            if (presenter != null && kiosk != null)
            {
                presenter.DeviceId = kiosk.Id;
                presenter.UpdateIPAddress();
            }
        }
    }
}

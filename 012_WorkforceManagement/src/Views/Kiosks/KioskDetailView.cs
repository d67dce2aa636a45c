using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Kiosks
{
    /// <summary>
    /// One kiosk: its name and device (a FaceID clock, device type 5, is given its address
    /// through the presenter), the areas clocked into there, its screen, prompts, printing,
    /// readers and grace period. Each change the user makes goes to the presenter; OK saves.
    /// </summary>
    public class KioskDetailView : Form, IKioskDetailView
    {
        private readonly TextBox name = new TextBox { Width = 220 };
        private readonly TextBox description = new TextBox { Width = 300 };
        private readonly ComboBox deviceType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        private readonly TextBox ipAddress = new TextBox { Width = 150 };
        private readonly NumericUpDown connectionType = Number(0, 100);
        private readonly TextBox externalReferenceCode = new TextBox { Width = 150 };
        private readonly TextBox adminPin = new TextBox { Width = 100 };
        private readonly NumericUpDown screenSaverTimeOut = Number(0, 100000);
        private readonly CheckBox displaySummaryScreen = Check("Display summary screen");
        private readonly CheckBox adjustActivities = Check("Adjust activities");
        private readonly CheckBox autoViewUnreadMessages = Check("Show unread messages");
        private readonly CheckBox enableAvailabilityFunctions = Check("Availability functions");
        private readonly CheckBox enableOngoingAvailabilityFunctions = Check("Ongoing availability functions");
        private readonly CheckBox allowMinimise = Check("Allow minimise");
        private readonly CheckBox isEarlyStartPromptEnabled = Check("Prompt on early start");
        private readonly CheckBox isLateFinishPromptEnabled = Check("Prompt on late finish");
        private readonly CheckBox isBreakTakenPromptEnabled = Check("Prompt for break taken");
        private readonly CheckBox isPromptForBreakTypesEnabled = Check("Prompt for break types");
        private readonly CheckedListBox areas = new CheckedListBox { Width = 300, Height = 150, CheckOnClick = true, IntegralHeight = false };

        private readonly NumericUpDown paperSize = Number(0, 1000);
        private readonly CheckBox genericText = Check("Generic text printer");
        private readonly CheckBox printSchedules = Check("Print schedules");
        private readonly CheckBox printActuals = Check("Print actuals");

        private readonly NumericUpDown far = Number(0, int.MaxValue);
        private readonly NumericUpDown minutia = Number(0, int.MaxValue);
        private readonly NumericUpDown threshold = Number(0, int.MaxValue);
        private readonly NumericUpDown imageDpi = Number(0, int.MaxValue);
        private readonly NumericUpDown proxyPort = Number(0, int.MaxValue);
        private readonly NumericUpDown proxyBaudRate = Number(0, int.MaxValue);
        private readonly NumericUpDown proxyDataBit = Number(0, int.MaxValue);
        private readonly NumericUpDown proxyStopBit = Number(0, int.MaxValue);
        private readonly NumericUpDown proxyParity = Number(0, int.MaxValue);
        private readonly NumericUpDown proxyTimeout = Number(0, int.MaxValue);
        private readonly NumericUpDown proxyBufferThreshold = Number(0, int.MaxValue);

        private readonly CheckBox isGracePeriodEnabled = Check("Grace period of this kiosk");
        private readonly NumericUpDown gracePeriodClockOn = Number(0, 60);
        private readonly NumericUpDown gracePeriodClockOff = Number(0, 60);
        private readonly NumericUpDown gracePeriodTotalBreak = Number(0, 60);
        private readonly NumericUpDown gracePeriodStartIncrement = Number(0, 60);
        private readonly NumericUpDown gracePeriodEndIncrement = Number(0, 60);
        private readonly NumericUpDown gracePeriodBreakLengthIncrement = Number(0, 60);

        public KioskDetailView()
        {
            Text = "Kiosk";
            ClientSize = new Size(560, 470);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            for (int i = 0; i <= 6; i++)
            {
                deviceType.Items.Add(i == 5 ? "5 - FaceID clock" : i.ToString());
            }

            var general = Page("General");
            Row(general, "Name", name);
            Row(general, "Description", description);
            Row(general, "Device type", deviceType);
            Row(general, "Admin PIN", adminPin);
            Row(general, "Screen saver (seconds)", screenSaverTimeOut);
            Row(general, "Areas", areas);

            var device = Page("Device");
            Row(device, "IP address", ipAddress);
            Row(device, "Connection type", connectionType);
            Row(device, "External reference", externalReferenceCode);
            Row(device, string.Empty, displaySummaryScreen);
            Row(device, string.Empty, adjustActivities);
            Row(device, string.Empty, autoViewUnreadMessages);
            Row(device, string.Empty, enableAvailabilityFunctions);
            Row(device, string.Empty, enableOngoingAvailabilityFunctions);
            Row(device, string.Empty, allowMinimise);
            Row(device, string.Empty, isEarlyStartPromptEnabled);
            Row(device, string.Empty, isLateFinishPromptEnabled);
            Row(device, string.Empty, isBreakTakenPromptEnabled);
            Row(device, string.Empty, isPromptForBreakTypesEnabled);

            var printing = Page("Printing");
            Row(printing, "Paper size", paperSize);
            Row(printing, string.Empty, genericText);
            Row(printing, string.Empty, printSchedules);
            Row(printing, string.Empty, printActuals);

            var readers = Page("Readers");
            Row(readers, "Fingerprint FAR", far);
            Row(readers, "Minutiae", minutia);
            Row(readers, "Threshold", threshold);
            Row(readers, "Image DPI", imageDpi);
            Row(readers, "Proxy port", proxyPort);
            Row(readers, "Baud rate", proxyBaudRate);
            Row(readers, "Data bits", proxyDataBit);
            Row(readers, "Stop bits", proxyStopBit);
            Row(readers, "Parity", proxyParity);
            Row(readers, "Timeout", proxyTimeout);
            Row(readers, "Buffer threshold", proxyBufferThreshold);

            var grace = Page("Grace Period");
            Row(grace, string.Empty, isGracePeriodEnabled);
            Row(grace, "Clock on (minutes)", gracePeriodClockOn);
            Row(grace, "Clock off (minutes)", gracePeriodClockOff);
            Row(grace, "Total break (minutes)", gracePeriodTotalBreak);
            Row(grace, "Start rounds to", gracePeriodStartIncrement);
            Row(grace, "End rounds to", gracePeriodEndIncrement);
            Row(grace, "Break length rounds to", gracePeriodBreakLengthIncrement);

            var tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (TableLayoutPanel page in new[] { general, device, printing, readers, grace })
            {
                var tab = new TabPage((string)page.Tag) { AutoScroll = true };
                tab.Controls.Add(page);
                tabs.TabPages.Add(tab);
            }

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, CausesValidation = false };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(tabs);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ok.Click += (s, e) => Validate();

            OnText(name, o => Presenter.SetName(o));
            OnText(description, o => Presenter.SetDescription(o));
            OnText(adminPin, o => Presenter.SetAdminPIN(o));
            OnText(ipAddress, o => Presenter.SetIPAddress(o));
            OnText(externalReferenceCode, o => Presenter.SetExternalReferenceCode(o));
            deviceType.SelectionChangeCommitted += (s, e) => Presenter.SetDeviceType(deviceType.SelectedIndex);

            OnNumber(connectionType, o => Presenter.SetConnectionType(o));
            OnNumber(screenSaverTimeOut, o => Presenter.SetScreenSaverTimeout(o));
            OnNumber(paperSize, o => Presenter.SetPaperSize(o));
            OnNumber(far, o => Presenter.SetFar(o));
            OnNumber(minutia, o => Presenter.SetMinutiaCount(o));
            OnNumber(threshold, o => Presenter.SetThreshold(o));
            OnNumber(imageDpi, o => Presenter.SetImageDpi(o));
            OnNumber(proxyPort, o => Presenter.SetProxyPort(o));
            OnNumber(proxyBaudRate, o => Presenter.SetProxyBaudRate(o));
            OnNumber(proxyDataBit, o => Presenter.SetProxyDataBit(o));
            OnNumber(proxyStopBit, o => Presenter.SetProxyStopBit(o));
            OnNumber(proxyParity, o => Presenter.SetProxyParity(o));
            OnNumber(proxyTimeout, o => Presenter.SetProxyTimeout(o));
            OnNumber(proxyBufferThreshold, o => Presenter.SetProxyBufferThreshold(o));
            OnNumber(gracePeriodClockOn, o => Presenter.SetGracePeriodClockOn(o));
            OnNumber(gracePeriodClockOff, o => Presenter.SetGracePeriodClockOff(o));
            OnNumber(gracePeriodTotalBreak, o => Presenter.SetGracePeriodTotalBreak(o));
            OnNumber(gracePeriodStartIncrement, o => Presenter.SetGracePeriodStartIncrement(o));
            OnNumber(gracePeriodEndIncrement, o => Presenter.SetGracePeriodEndIncrement(o));
            OnNumber(gracePeriodBreakLengthIncrement, o => Presenter.SetGracePeriodBreakLengthIncrement(o));

            OnCheck(displaySummaryScreen, o => Presenter.SetIsDisplaySummaryScreen(o));
            OnCheck(adjustActivities, o => Presenter.SetAdjustActivities(o));
            OnCheck(autoViewUnreadMessages, o => Presenter.SetAutoViewUnreadMessages(o));
            OnCheck(enableAvailabilityFunctions, o => Presenter.SetEnableAvailabilityFunctions(o));
            OnCheck(enableOngoingAvailabilityFunctions, o => Presenter.SetEnableOngoingAvailabilityFunctions(o));
            OnCheck(allowMinimise, o => Presenter.SetAllowMinimise(o));
            OnCheck(isEarlyStartPromptEnabled, o => Presenter.SetIsEarlyStartPromptEnabled(o));
            OnCheck(isLateFinishPromptEnabled, o => Presenter.SetIsLateFinishPromptEnabled(o));
            OnCheck(isBreakTakenPromptEnabled, o => Presenter.SetIsBreakTakenPromptEnabled(o));
            OnCheck(isPromptForBreakTypesEnabled, o => Presenter.SetIsPromptForBreakTypesEnabled(o));
            OnCheck(genericText, o => Presenter.SetGenericTextPrinter(o));
            OnCheck(printSchedules, o => Presenter.SetPrintSchedules(o));
            OnCheck(printActuals, o => Presenter.SetPrintActuals(o));
            OnCheck(isGracePeriodEnabled, o => Presenter.SetGracePeriodEnabled(o));

            areas.ItemCheck += (s, e) =>
            {
                if (IsEditing)
                {
                    Area area = (Area)areas.Items[e.Index];
                    if (e.NewValue == CheckState.Checked)
                    {
                        Presenter.AddKioskArea(area);
                    }
                    else
                    {
                        Presenter.DeleteKioskArea(area);
                    }
                }
            };
        }

        public KioskDetailPresenter Presenter { get; set; }

        /// <summary>
        /// The user is changing the shown kiosk (the presenter fills the form before showing it).
        /// </summary>
        private bool IsEditing
        {
            get { return Presenter != null && Visible; }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void CloseDisplay()
        {
            Close();
        }

        public void DisplayError(string message, string caption)
        {
            MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void AddArea(Area area)
        {
            areas.Items.Add(area);
        }

        public void ClearArea()
        {
            areas.Items.Clear();
        }

        public void SelectKioskArea(Area area)
        {
            CheckArea(area, true);
        }

        public void UnSelectKioskArea(Area area)
        {
            CheckArea(area, false);
        }

        private void CheckArea(Area area, bool isChecked)
        {
            for (int i = 0; i < areas.Items.Count; i++)
            {
                if (((Area)areas.Items[i]).Id == area.Id)
                {
                    areas.SetItemChecked(i, isChecked);
                }
            }
        }

        public string AreaName
        {
            get { return name.Text; }
            set { name.Text = value; }
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public int DeviceType
        {
            get { return deviceType.SelectedIndex; }
            set { deviceType.SelectedIndex = value; }
        }

        public string IPAddress
        {
            get { return ipAddress.Text; }
            set { ipAddress.Text = value; }
        }

        public int ConnectionType
        {
            get { return (int)connectionType.Value; }
            set { connectionType.Value = value; }
        }

        public string ExternalReferenceCode
        {
            get { return externalReferenceCode.Text; }
            set { externalReferenceCode.Text = value; }
        }

        public string AdminPIN
        {
            get { return adminPin.Text; }
            set { adminPin.Text = value; }
        }

        public int ScreenSaverTimeOut
        {
            get { return (int)screenSaverTimeOut.Value; }
            set { screenSaverTimeOut.Value = value; }
        }

        public bool DisplaySummaryScreen
        {
            get { return displaySummaryScreen.Checked; }
            set { displaySummaryScreen.Checked = value; }
        }

        public bool AdjustActivities
        {
            get { return adjustActivities.Checked; }
            set { adjustActivities.Checked = value; }
        }

        public bool AutoViewUnreadMessages
        {
            get { return autoViewUnreadMessages.Checked; }
            set { autoViewUnreadMessages.Checked = value; }
        }

        public bool EnableAvailabilityFunctions
        {
            get { return enableAvailabilityFunctions.Checked; }
            set { enableAvailabilityFunctions.Checked = value; }
        }

        public bool EnableOngoingAvailabilityFunctions
        {
            get { return enableOngoingAvailabilityFunctions.Checked; }
            set { enableOngoingAvailabilityFunctions.Checked = value; }
        }

        public bool AllowMinimise
        {
            get { return allowMinimise.Checked; }
            set { allowMinimise.Checked = value; }
        }

        public bool IsEarlyStartPromptEnabled
        {
            get { return isEarlyStartPromptEnabled.Checked; }
            set { isEarlyStartPromptEnabled.Checked = value; }
        }

        public bool IsLateFinishPromptEnabled
        {
            get { return isLateFinishPromptEnabled.Checked; }
            set { isLateFinishPromptEnabled.Checked = value; }
        }

        public bool IsBreakTakenPromptEnabled
        {
            get { return isBreakTakenPromptEnabled.Checked; }
            set { isBreakTakenPromptEnabled.Checked = value; }
        }

        public bool IsPromptForBreakTypesEnabled
        {
            get { return isPromptForBreakTypesEnabled.Checked; }
            set { isPromptForBreakTypesEnabled.Checked = value; }
        }

        public int PaperSize
        {
            get { return (int)paperSize.Value; }
            set { paperSize.Value = value; }
        }

        public bool GenericText
        {
            get { return genericText.Checked; }
            set { genericText.Checked = value; }
        }

        public bool PrintSchedules
        {
            get { return printSchedules.Checked; }
            set { printSchedules.Checked = value; }
        }

        public bool PrintActuals
        {
            get { return printActuals.Checked; }
            set { printActuals.Checked = value; }
        }

        public int FAR
        {
            get { return (int)far.Value; }
            set { far.Value = value; }
        }

        public int Minutia
        {
            get { return (int)minutia.Value; }
            set { minutia.Value = value; }
        }

        public int Threshold
        {
            get { return (int)threshold.Value; }
            set { threshold.Value = value; }
        }

        public int ImageDpi
        {
            get { return (int)imageDpi.Value; }
            set { imageDpi.Value = value; }
        }

        public int ProxyPort
        {
            get { return (int)proxyPort.Value; }
            set { proxyPort.Value = value; }
        }

        public int ProxyBaudRate
        {
            get { return (int)proxyBaudRate.Value; }
            set { proxyBaudRate.Value = value; }
        }

        public int ProxyDataBit
        {
            get { return (int)proxyDataBit.Value; }
            set { proxyDataBit.Value = value; }
        }

        public int ProxyStopBit
        {
            get { return (int)proxyStopBit.Value; }
            set { proxyStopBit.Value = value; }
        }

        public int ProxyParity
        {
            get { return (int)proxyParity.Value; }
            set { proxyParity.Value = value; }
        }

        public int ProxyTimeout
        {
            get { return (int)proxyTimeout.Value; }
            set { proxyTimeout.Value = value; }
        }

        public int ProxyBufferThreshold
        {
            get { return (int)proxyBufferThreshold.Value; }
            set { proxyBufferThreshold.Value = value; }
        }

        public bool IsGracePeriodEnabled
        {
            get { return isGracePeriodEnabled.Checked; }
            set { isGracePeriodEnabled.Checked = value; }
        }

        public int GracePeriodClockOnMinutes
        {
            get { return (int)gracePeriodClockOn.Value; }
            set { gracePeriodClockOn.Value = value; }
        }

        public int GracePeriodClockOffMinutes
        {
            get { return (int)gracePeriodClockOff.Value; }
            set { gracePeriodClockOff.Value = value; }
        }

        public int GracePeriodTotalBreakMinutes
        {
            get { return (int)gracePeriodTotalBreak.Value; }
            set { gracePeriodTotalBreak.Value = value; }
        }

        public int GracePeriodStartIncrement
        {
            get { return (int)gracePeriodStartIncrement.Value; }
            set { gracePeriodStartIncrement.Value = value; }
        }

        public int GracePeriodEndIncrement
        {
            get { return (int)gracePeriodEndIncrement.Value; }
            set { gracePeriodEndIncrement.Value = value; }
        }

        public int GracePeriodBreakLengthIncrement
        {
            get { return (int)gracePeriodBreakLengthIncrement.Value; }
            set { gracePeriodBreakLengthIncrement.Value = value; }
        }

        private static NumericUpDown Number(int minimum, int maximum)
        {
            return new NumberBox { Minimum = minimum, Maximum = maximum, Width = 100 };
        }

        private static CheckBox Check(string text)
        {
            return new CheckBox { Text = text, AutoSize = true };
        }

        private static TableLayoutPanel Page(string caption)
        {
            return new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8), Tag = caption };
        }

        private static void Row(TableLayoutPanel page, string caption, Control control)
        {
            page.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            page.Controls.Add(control);
        }

        /// <summary>
        /// A text the user changed goes to the presenter when the user leaves its box.
        /// </summary>
        private void OnText(TextBox box, Action<string> set)
        {
            box.Validated += (s, e) =>
            {
                if (IsEditing && box.Modified)
                {
                    box.Modified = false;
                    set(box.Text);
                }
            };
        }

        /// <summary>
        /// A number the user changed goes to the presenter; a number the presenter refuses is put
        /// back as it was, with the presenter's message.
        /// </summary>
        private void OnNumber(NumericUpDown box, Action<int> set)
        {
            decimal shown = box.Value;
            box.ValueChanged += (s, e) =>
            {
                if (!IsEditing)
                {
                    shown = box.Value;
                    return;
                }

                try
                {
                    set((int)box.Value);
                    shown = box.Value;
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    box.Value = shown;
                }
            };
        }

        private void OnCheck(CheckBox box, Action<bool> set)
        {
            box.CheckedChanged += (s, e) =>
            {
                if (IsEditing)
                {
                    set(box.Checked);
                }
            };
        }
    }
}

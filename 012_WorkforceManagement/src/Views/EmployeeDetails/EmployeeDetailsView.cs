using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Workforce.Alvoto.FaceID;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.EmployeeEditor;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.EmployeeDetails
{
    /// <summary>
    /// The employee record: personal details, employment, payroll, visa and users, the employee
    /// types and classifications the employee is rostered as (with their defaults by duty), the
    /// areas the employee is limited to, leave entitlements and balances, time and attendance
    /// (cards, grace period, FaceID), and comments. From here the employee's availability and
    /// calendar are opened, the employee type changed, and the details sent to or read from the
    /// FaceID kiosks. Save keeps the record; OK saves and closes.
    /// </summary>
    public class EmployeeDetailsView : Form, IEmployeeDetailsView
    {
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly TabPage detailsPage = new TabPage("Details") { AutoScroll = true };
        private readonly TabPage payrollPage = new TabPage("Payroll");
        private readonly TabPage additionalPage = new TabPage("Additional");
        private readonly TabPage classificationPage = new TabPage("Employee Types");
        private readonly TabPage limitByAreaPage = new TabPage("Limit by Area");
        private readonly TabPage entitlementsPage = new TabPage("Leave");
        private readonly TabPage timeAttendancePage = new TabPage("Time and Attendance") { AutoScroll = true };
        private readonly TabPage commentsPage = new TabPage("Comments");

        private readonly ComboBox salutation = Choice();
        private readonly ComboBox sex = Choice();
        private readonly TextBox surname = Box(200);
        private readonly TextBox givenName = Box(200);
        private readonly TextBox preferredName = Box(200);
        private readonly DateTimePicker birthDate = Date();
        private readonly Label age = new Label { AutoSize = true };
        private readonly TextBox address1 = Box(200);
        private readonly TextBox address2 = Box(200);
        private readonly TextBox suburb = Box(200);
        private readonly ComboBox state = Choice();
        private readonly TextBox postcode = Box(80);
        private readonly TextBox countryCode = Box(80);
        private readonly TextBox homePhone = Box(140);
        private readonly TextBox mobile = Box(140);
        private readonly TextBox email = Box(200);
        private readonly CheckBox receiveEmail = Check("Receives email");
        private readonly CheckBox receiveSms = Check("Receives SMS");
        private readonly TextBox contact = Box(200);
        private readonly TextBox contactPhone = Box(140);
        private readonly ComboBox status = Choice();
        private readonly DateTimePicker startDate = Date();
        private readonly TextBox terminationDate = Box(100);
        private readonly ComboBox defaultArea = Choice();
        private readonly ComboBox workType = Choice();
        private readonly ComboBox wageAward = Choice();
        private readonly ComboBox workingHours = Choice();
        private readonly NumericUpDown preferredHours = new NumberBox { Maximum = 168, DecimalPlaces = 2, Width = 80 };
        private readonly NumericUpDown salaryWeeklyAmount = new NumberBox { Maximum = 1000000, DecimalPlaces = 2, Width = 110 };
        private readonly ComboBox calendar = Choice();

        private readonly TextBox payrollCode = Box(140);
        private readonly ComboBox payrollCycle = Choice();
        private readonly ComboBox payrollOptions = Choice();
        private readonly ComboBox taxScale = Choice();
        private readonly TextBox taxNo = Box(140);
        private readonly ComboBox superFund = Choice();
        private readonly TextBox memberNo = Box(140);
        private readonly TextBox payMethod = Box(140);
        private readonly TextBox bsb = Box(100);
        private readonly TextBox accountNo = Box(140);
        private readonly TextBox accountName = Box(200);
        private readonly ComboBox orEntitlement = Choice();
        private readonly CheckBox payrollExtras = Check("Payroll extras");

        private readonly ComboBox visa = Choice();
        private readonly Label expiryDate = new Label { AutoSize = true };
        private readonly ComboBox securityUser = Choice();
        private readonly CheckBox integrateWithPos = Check("Integrate with point of sale");
        private readonly Label pointOfSaleUsername = new Label { AutoSize = true };

        private readonly ListView classifications = List("Employee type", 200, "Wage classification", 180, "Default", 60);
        private readonly Button addClassification = new Button { Text = "Add...", AutoSize = true };
        private readonly Button removeClassification = new Button { Text = "Remove", AutoSize = true };
        private readonly Button defaultClassification = new Button { Text = "Set Default", AutoSize = true };
        private readonly Button changeType = new Button { Text = "Change Employee Type...", AutoSize = true };
        private readonly ListView rosterDefaults = List("Duty", 140, "Employee type", 160, "Wage classification", 140);
        private readonly ListView scheduleDefaults = List("Duty", 140, "Employee type", 160, "Wage classification", 140);
        private readonly Panel classificationDefaults = new Panel { Dock = DockStyle.Bottom, Height = 190 };

        private readonly CheckBox limitByArea = Check("Limit the employee to these areas");
        private readonly CheckedListBox limitedAreas = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        private readonly ListView entitlements = List("Leave entitlement", 240, "Start date", 100);
        private readonly ListView balances = List("Leave balance", 240);
        private readonly Panel entitlementButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };

        private readonly ListBox cards = new ListBox { Width = 160, Height = 90 };
        private readonly TextBox cardNumber = Box(120);
        private readonly Label nextCardNumber = new Label { AutoSize = true };
        private readonly Button addCard = new Button { Text = "Add Card", AutoSize = true };
        private readonly Button removeCard = new Button { Text = "Remove Card", AutoSize = true };
        private readonly CheckBox overrideFingerprint = Check("Override fingerprint");
        private readonly CheckBox gracePeriod = Check("Grace period of the employee");
        private readonly NumericUpDown graceClockOn = Number(10);
        private readonly NumericUpDown graceClockOff = Number(10);
        private readonly NumericUpDown graceTotalBreak = Number(10);
        private readonly NumericUpDown graceStartIncrement = Number(60);
        private readonly NumericUpDown graceEndIncrement = Number(60);
        private readonly NumericUpDown graceBreakLengthIncrement = Number(60);
        private readonly NumericUpDown faceIdUserNumber = Number(int.MaxValue);
        private readonly ComboBox faceIdAuthority = Choice();
        private readonly Button sendToKiosk = new Button { Text = "Send to Kiosk", AutoSize = true };
        private readonly Button readFromKiosk = new Button { Text = "Read from Kiosk...", AutoSize = true };

        private readonly TextBox comments = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };

        private readonly Button save = new Button { Text = "Save" };
        private readonly List<Control> detailsFields = new List<Control>();
        private readonly List<Control> additionalFields = new List<Control>();
        private readonly List<Control> timeAttendanceFields = new List<Control>();

        private EmployeeDetailsPresenter presenter;
        private Guid employeeId;
        private bool requiresSave;
        private bool saved;
        private bool updating;
        private bool sendDetailsToKioskVisible;
        private bool faceIdAuthorityEnabled;
        private RosterCycle rosterCycle;

        public EmployeeDetailsView()
        {
            Text = "Employee";
            ClientSize = new Size(760, 560);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            sex.Items.AddRange(new object[] { "Female", "Male" });
            status.Items.AddRange(new object[] { new Item<EmploymentStatus>(EmploymentStatus.Active, "Active"), new Item<EmploymentStatus>(EmploymentStatus.InActive, "Inactive"), new Item<EmploymentStatus>(EmploymentStatus.Terminated, "Terminated") });
            payrollOptions.Items.AddRange(new object[] { new Item<PayrollReporting>(PayrollReporting.Normal, "Normal"), new Item<PayrollReporting>(PayrollReporting.SpecialWorkingConditions, "Special working conditions"), new Item<PayrollReporting>(PayrollReporting.Contractor, "Contractor (not reported)") });
            foreach (Authority authority in Enum.GetValues(typeof(Authority)))
            {
                faceIdAuthority.Items.Add(new Item<int>((int)authority, authority.ToString()));
            }

            BuildDetailsPage();
            BuildPayrollPage();
            BuildAdditionalPage();
            BuildClassificationPage();
            BuildLimitByAreaPage();
            BuildEntitlementsPage();
            BuildTimeAttendancePage();
            commentsPage.Controls.Add(comments);
            tabs.TabPages.AddRange(new[] { detailsPage, payrollPage, additionalPage, classificationPage, limitByAreaPage, entitlementsPage, timeAttendancePage, commentsPage });

            var availability = new Button { Text = "Availability...", AutoSize = true };
            var employeeCalendar = new Button { Text = "Calendar...", AutoSize = true };
            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok, save, employeeCalendar, availability });
            Controls.Add(tabs);
            Controls.Add(buttons);
            CancelButton = cancel;

            availability.Click += (s, e) => Run(() => presenter.DisplayAvailability());
            employeeCalendar.Click += (s, e) => Run(() => presenter.DisplayEmployeeCalendar());
            save.Click += (s, e) => SaveEmployee();
            ok.Click += (s, e) => { if (!RequiresSave || SaveEmployee()) DialogResult = DialogResult.OK; };
            WireChanges();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region building the pages
        private void BuildDetailsPage()
        {
            TableLayoutPanel left = Fields();
            Add(left, "Salutation", salutation);
            Add(left, "Sex", sex);
            Add(left, "Surname", surname);
            Add(left, "Given names", givenName);
            Add(left, "Preferred name", preferredName);
            Add(left, "Date of birth", Row(birthDate, age));
            Add(left, "Address", address1);
            Add(left, string.Empty, address2);
            Add(left, "Suburb", suburb);
            Add(left, "State", state);
            Add(left, "Postcode", postcode);
            Add(left, "Country code", countryCode);
            Add(left, "Home phone", homePhone);
            Add(left, "Mobile", mobile);
            Add(left, "Email", email);
            Add(left, string.Empty, Row(receiveEmail, receiveSms));
            Add(left, "Contact", contact);
            Add(left, "Contact phone", contactPhone);

            TableLayoutPanel right = Fields();
            Add(right, "Status", status);
            Add(right, "Start date", startDate);
            Add(right, "Termination date", terminationDate);
            Add(right, "Default area", defaultArea);
            Add(right, "Work type", workType);
            Add(right, "Wage award", wageAward);
            Add(right, "Working hours", workingHours);
            Add(right, "Preferred hours", preferredHours);
            Add(right, "Weekly salary", salaryWeeklyAmount);
            Add(right, "Public holidays", calendar);

            var split = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true };
            split.Controls.Add(left);
            split.Controls.Add(right);
            detailsPage.Controls.Add(split);
            detailsFields.AddRange(new Control[] { left, right });
        }

        private void BuildPayrollPage()
        {
            TableLayoutPanel fields = Fields();
            Add(fields, "Payroll code", payrollCode);
            Add(fields, "Payroll cycle", payrollCycle);
            Add(fields, "Payroll reporting", payrollOptions);
            Add(fields, "Tax scale", taxScale);
            Add(fields, "Tax file number", taxNo);
            Add(fields, "Super fund", superFund);
            Add(fields, "Member number", memberNo);
            Add(fields, "Pay method", payMethod);
            Add(fields, "BSB", bsb);
            Add(fields, "Account number", accountNo);
            Add(fields, "Account name", accountName);
            Add(fields, "Override entitlement", orEntitlement);
            Add(fields, string.Empty, payrollExtras);
            payrollPage.Controls.Add(fields);
            detailsFields.Add(fields);
        }

        private void BuildAdditionalPage()
        {
            TableLayoutPanel fields = Fields();
            Add(fields, "Visa", visa);
            Add(fields, "Works until", expiryDate);
            Add(fields, "User", securityUser);
            Add(fields, string.Empty, integrateWithPos);
            Add(fields, "Point of sale user", pointOfSaleUsername);
            additionalPage.Controls.Add(fields);
            additionalFields.Add(fields);
        }

        private void BuildClassificationPage()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            buttons.Controls.AddRange(new Control[] { addClassification, removeClassification, defaultClassification, changeType });

            var defaults = new TableLayoutPanel { ColumnCount = 2, RowCount = 3, Dock = DockStyle.Fill };
            defaults.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            defaults.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            defaults.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            defaults.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            defaults.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            defaults.Controls.Add(new Label { Text = "Roster defaults by duty", AutoSize = true });
            defaults.Controls.Add(new Label { Text = "Schedule defaults by duty", AutoSize = true });
            rosterDefaults.Dock = scheduleDefaults.Dock = DockStyle.Fill;
            defaults.Controls.Add(rosterDefaults);
            defaults.Controls.Add(scheduleDefaults);
            defaults.Controls.Add(DefaultButtons(EmployeeClassificationDefaultReferenceType.Roster, rosterDefaults));
            defaults.Controls.Add(DefaultButtons(EmployeeClassificationDefaultReferenceType.Schedule, scheduleDefaults));
            classificationDefaults.Controls.Add(defaults);

            classifications.Dock = DockStyle.Fill;
            classificationPage.Controls.Add(classifications);
            classificationPage.Controls.Add(buttons);
            classificationPage.Controls.Add(classificationDefaults);

            addClassification.Click += (s, e) => Run(AddClassification);
            removeClassification.Click += (s, e) => { if (SelectedClassification != null) Run(() => presenter.RemoveEmployeeTypeClassification(SelectedClassification)); };
            defaultClassification.Click += (s, e) => Run(SetDefaultClassification);
            changeType.Click += (s, e) => Run(ChangeEmployeeType);
        }

        private Control DefaultButtons(EmployeeClassificationDefaultReferenceType referenceType, ListView list)
        {
            var add = new Button { Text = "Add...", AutoSize = true };
            var remove = new Button { Text = "Remove", AutoSize = true };
            add.Click += (s, e) => Run(() => AddClassificationDefault(referenceType));
            remove.Click += (s, e) =>
            {
                if (list.SelectedItems.Count != 0)
                {
                    Run(() => presenter.RemoveClassificationDefault((EmployeeClassificationDefault)list.SelectedItems[0].Tag));
                }
            };
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.AddRange(new Control[] { add, remove });
            return buttons;
        }

        private void BuildLimitByAreaPage()
        {
            limitByAreaPage.Controls.Add(limitedAreas);
            limitByArea.Dock = DockStyle.Top;
            limitByAreaPage.Controls.Add(limitByArea);
        }

        private void BuildEntitlementsPage()
        {
            var add = new Button { Text = "Add Entitlement...", AutoSize = true };
            var remove = new Button { Text = "Remove Entitlement", AutoSize = true };
            var adjust = new Button { Text = "Adjust Balance...", AutoSize = true };
            entitlementButtons.Controls.AddRange(new Control[] { add, remove, adjust });

            var lists = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill };
            lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60));
            lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40));
            entitlements.Dock = balances.Dock = DockStyle.Fill;
            lists.Controls.Add(entitlements);
            lists.Controls.Add(balances);
            entitlementsPage.Controls.Add(lists);
            entitlementsPage.Controls.Add(entitlementButtons);

            add.Click += (s, e) => Run(AddLeaveEntitlement);
            remove.Click += (s, e) =>
            {
                if (entitlements.SelectedItems.Count != 0)
                {
                    Run(() => presenter.RemoveLeaveEntitlement((EmployeeLeaveEntitlement)entitlements.SelectedItems[0].Tag));
                }
            };
            adjust.Click += (s, e) => Run(AdjustLeaveBalance);
        }

        private void BuildTimeAttendancePage()
        {
            TableLayoutPanel fields = Fields();
            Add(fields, "Cards", cards);
            Add(fields, "Card number", Row(cardNumber, addCard, removeCard));
            Add(fields, "Next free card", nextCardNumber);
            Add(fields, string.Empty, overrideFingerprint);
            Add(fields, string.Empty, gracePeriod);
            Add(fields, "Clock on (minutes)", graceClockOn);
            Add(fields, "Clock off (minutes)", graceClockOff);
            Add(fields, "Total break (minutes)", graceTotalBreak);
            Add(fields, "Start rounded to (minutes)", graceStartIncrement);
            Add(fields, "End rounded to (minutes)", graceEndIncrement);
            Add(fields, "Break rounded to (minutes)", graceBreakLengthIncrement);
            Add(fields, "FaceID user number", faceIdUserNumber);
            Add(fields, "FaceID authority", faceIdAuthority);
            Add(fields, string.Empty, Row(sendToKiosk, readFromKiosk));
            timeAttendancePage.Controls.Add(fields);
            timeAttendanceFields.AddRange(new Control[] { cards, cardNumber, addCard, removeCard, overrideFingerprint, gracePeriod, graceClockOn, graceClockOff,
                graceTotalBreak, graceStartIncrement, graceEndIncrement, graceBreakLengthIncrement, faceIdUserNumber });

            addCard.Click += (s, e) => Run(() => { presenter.AddCard(cardNumber.Text); cardNumber.Clear(); });
            removeCard.Click += (s, e) => { if (cards.SelectedItem != null) presenter.RemoveCard((string)cards.SelectedItem); };
            sendToKiosk.Click += (s, e) => Run(() =>
            {
                if (presenter.SendDetailsToKiosk())
                    MessageBox.Show(this, "The employee's details were sent to the kiosks.", "Send to Kiosk", MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(this, "The employee's details could not be sent to the kiosks.", "Send to Kiosk", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            });
            readFromKiosk.Click += (s, e) => Run(() =>
            {
                if (presenter.ExtractDetailsFromKiosk())
                {
                    MessageBox.Show(this, "The employee's details were read from the kiosk.", "Read from Kiosk", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    presenter.Refresh();
                }
            });
        }

        /// <summary>
        /// Hands each change the user makes to the presenter (not those the presenter makes).
        /// </summary>
        private void WireChanges()
        {
            Changed(salutation, () => presenter.SetSalutation(salutation.SelectedItem as BaseCode));
            Changed(sex, () => presenter.SetSex(sex.SelectedIndex));
            Changed(surname, () => presenter.SetSurName(surname.Text));
            Changed(givenName, () => presenter.SetGivenNames(givenName.Text));
            Changed(preferredName, () => presenter.SetPrefferedNames(preferredName.Text));
            birthDate.ValueChanged += (s, e) => Change(() => presenter.SetBirthdate(birthDate.Value.Date));
            Changed(address1, () => presenter.SetAddress1(address1.Text));
            Changed(address2, () => presenter.SetAddress2(address2.Text));
            Changed(suburb, () => presenter.SetSuburb(suburb.Text));
            Changed(state, () => presenter.SetState((ICode)state.SelectedItem));
            Changed(postcode, () => presenter.SetPostcode(postcode.Text));
            Changed(countryCode, () => presenter.SetCountrtyCode(countryCode.Text));
            Changed(homePhone, () => presenter.SetHomePhone(homePhone.Text));
            Changed(mobile, () => presenter.SetMobilePhone(mobile.Text));
            Changed(email, () => presenter.SetEmail(email.Text));
            receiveEmail.CheckedChanged += (s, e) => Change(() => presenter.SetReceiveEmail(receiveEmail.Checked));
            receiveSms.CheckedChanged += (s, e) => Change(() => presenter.SetReceiveSms(receiveSms.Checked));
            Changed(contact, () => presenter.SetContact(contact.Text));
            Changed(contactPhone, () => presenter.SetContactPhone(contactPhone.Text));
            Changed(status, () => presenter.SetStatus(Status));
            startDate.ValueChanged += (s, e) => Change(() => presenter.SetStartDate(startDate.Value.Date));
            terminationDate.Leave += (s, e) => Change(() => presenter.SetTerminationDate(TerminationDate));
            Changed(defaultArea, () => { if (defaultArea.SelectedItem != null) presenter.SetDefaultArea(((AreaItem)defaultArea.SelectedItem).Area); });
            Changed(workType, () => presenter.SetWorkType(WorkType));
            Changed(wageAward, () => presenter.SetWageAward(WageAward));
            Changed(workingHours, () => presenter.SetWorkingHours((WorkingHours)workingHours.SelectedItem));
            preferredHours.ValueChanged += (s, e) => Change(() => presenter.SetPreferredHours(PreferredHours));
            salaryWeeklyAmount.ValueChanged += (s, e) => Change(() => presenter.SetSalaryWeeklyAmount(SalaryWeeklyAmount));
            Changed(calendar, () => presenter.SetCalendarId(CalendarId));

            Changed(payrollCode, () => presenter.SetPayrollCode(payrollCode.Text));
            Changed(payrollCycle, () => presenter.SetPayrollCycle(((Item<PayrollCycle>)payrollCycle.SelectedItem).Value));
            Changed(payrollOptions, () => presenter.SetPayrollOption(PayrollOptions));
            Changed(taxScale, () => presenter.SetTaxScale(TaxScale));
            Changed(taxNo, () => presenter.SetTFN(taxNo.Text));
            Changed(superFund, () => presenter.SetSuperFund(superFund.SelectedItem as BaseCode));
            Changed(memberNo, () => presenter.SetMemberNo(memberNo.Text));
            Changed(payMethod, () => presenter.SetPayMethod(payMethod.Text));
            Changed(bsb, () => presenter.SetBSB(bsb.Text));
            Changed(accountNo, () => presenter.SetBankAccoutNo(accountNo.Text));
            Changed(accountName, () => presenter.SetAccountName(accountName.Text));
            Changed(orEntitlement, () => presenter.SetOREntitlmentCode(OREntitlementCode));
            payrollExtras.CheckedChanged += (s, e) => Change(() => presenter.SetPayrollExtra(payrollExtras.Checked));

            Changed(visa, () => presenter.SetEmployementVisa(visa.SelectedItem as EmployeeVisa));
            Changed(securityUser, () => presenter.SetSecurityUser(securityUser.SelectedItem as SecurityUser));
            integrateWithPos.CheckedChanged += (s, e) => Change(() => presenter.SetIntegratePOS(integrateWithPos.Checked));

            limitByArea.CheckedChanged += (s, e) => Change(() => presenter.SetLimtByArea(limitByArea.Checked));
            limitedAreas.ItemCheck += (s, e) =>
            {
                // The item is checked after this event: the presenter gets the areas once it is.
                if (!updating && presenter != null)
                {
                    BeginInvoke((Action)(() => Change(() => presenter.SetLimtiedAreas(LimitedAreas))));
                }
            };

            overrideFingerprint.CheckedChanged += (s, e) => Change(() => presenter.SetORideFingerprint(overrideFingerprint.Checked));
            gracePeriod.CheckedChanged += (s, e) => Change(() => presenter.SetGracePeriodEnabled(gracePeriod.Checked));
            graceClockOn.ValueChanged += (s, e) => Change(() => presenter.SetGracePeriodClockOn((int)graceClockOn.Value));
            graceClockOff.ValueChanged += (s, e) => Change(() => presenter.SetGracePeriodClockOff((int)graceClockOff.Value));
            graceTotalBreak.ValueChanged += (s, e) => Change(() => presenter.SetGracePeriodTotalBreak((int)graceTotalBreak.Value));
            graceStartIncrement.ValueChanged += (s, e) => Change(() => presenter.SetGracePeriodStartIncrement((int)graceStartIncrement.Value));
            graceEndIncrement.ValueChanged += (s, e) => Change(() => presenter.SetGracePeriodEndIncrement((int)graceEndIncrement.Value));
            graceBreakLengthIncrement.ValueChanged += (s, e) => Change(() => presenter.SetGracePeriodBreakLengthIncrement((int)graceBreakLengthIncrement.Value));

            Changed(comments, () => presenter.SetComment(comments.Text));
        }
        #endregion

        #region the presenter's view
        public void AttachPresenter(EmployeeDetailsPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void DetachPresenter()
        {
            presenter = null;
        }

        public bool Display()
        {
            saved = false;
            return ShowDialog() == DialogResult.OK || saved;
        }

        public void BeginUpdate()
        {
            updating = true;
            SuspendLayout();
        }

        public void EndUpdate()
        {
            ResumeLayout();
            updating = false;
        }

        /// <summary>
        /// Fills the lists the record chooses from.
        /// </summary>
        public void LoadControls()
        {
            Fill(salutation, presenter.RetrieveBaseCode(NonStaticCode.Salutation));
            Fill(state, presenter.RetrieveBaseCode(NonStaticCode.State));
            Fill(superFund, presenter.RetrieveBaseCode(NonStaticCode.SuperFunds));
            Fill(workType, presenter.RetrieveWorkTypeList());
            Fill(wageAward, presenter.RetrieveWageAwardList());
            Fill(taxScale, presenter.RetrieveTaxScaleList());
            Fill(calendar, new object[] { new Item<Guid>(Guid.Empty, "None") }.Concat(presenter.RetrieveCalendarList().Select(o => (object)new Item<Guid>(o.Id, o.Description))));
            Fill(orEntitlement, new object[] { new Item<Guid>(Guid.Empty, "None") }.Concat(presenter.RetrieveOREntitlementCodes().Select(o => (object)new Item<Guid>(o.Id, o.EntitlementCode))));

            var areas = new List<AreaItem>();
            foreach (Area site in presenter.RetrieveSiteList())
            {
                AddAreas(areas, presenter.RetrieveSite(site.Id) ?? site, string.Empty);
            }

            Fill(defaultArea, areas);
            Collection<Guid> limited = LimitedAreas;
            limitedAreas.Items.Clear();
            foreach (AreaItem area in areas)
            {
                limitedAreas.Items.Add(area, limited.Contains(area.Area.Id));
            }
        }

        public bool RequiresSave
        {
            get { return requiresSave; }
            set
            {
                requiresSave = value;
                save.Enabled = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("RequiresSave"));
                }
            }
        }

        public bool IsEmployeeStatusChangeable
        {
            get { return status.Enabled; }
            set { status.Enabled = value; }
        }

        public bool IsEmployeeDetailsEditEnabled
        {
            get { return detailsFields[0].Enabled; }
            set { detailsFields.ForEach(o => o.Enabled = value); }
        }

        public bool IsAdditionalDetailsEditEnabled
        {
            get { return additionalFields[0].Enabled; }
            set { additionalFields.ForEach(o => o.Enabled = value); }
        }

        public bool IsLimitByAreaEditEnabled
        {
            get { return limitByArea.Enabled; }
            set { limitByArea.Enabled = limitedAreas.Enabled = value; }
        }

        public bool IsEntitlementsEditEnabled
        {
            get { return entitlementButtons.Enabled; }
            set { entitlementButtons.Enabled = value; }
        }

        public bool IsTimeAttendanceEditEnabled
        {
            get { return timeAttendanceFields[0].Enabled; }
            set { timeAttendanceFields.ForEach(o => o.Enabled = value); }
        }

        public bool IsCommentsEditEnabled
        {
            get { return !comments.ReadOnly; }
            set { comments.ReadOnly = !value; }
        }

        public void HideEmployeeDetails()
        {
            tabs.TabPages.Remove(detailsPage);
            tabs.TabPages.Remove(payrollPage);
        }

        public void HideLimitByArea()
        {
            tabs.TabPages.Remove(limitByAreaPage);
        }

        public void HideEntitlements()
        {
            tabs.TabPages.Remove(entitlementsPage);
        }

        public void HideComments()
        {
            tabs.TabPages.Remove(commentsPage);
        }

        public void HideTimeAndAttendance()
        {
            tabs.TabPages.Remove(timeAttendancePage);
        }

        public void IsClassificationControlsEnabled(bool value)
        {
            addClassification.Enabled = removeClassification.Enabled = defaultClassification.Enabled = changeType.Enabled = value;
            classificationDefaults.Enabled = value;
        }

        public bool DisplayPrompt(string text, string caption)
        {
            return MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void DisplayWarning(string text, string caption)
        {
            MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public PointOfSaleUser PromptForPointOfSaleUser()
        {
            using (var mapping = IoC.Resolve<EmployeeMappingPresenter>())
            {
                return mapping.Display();
            }
        }

        public void SetRosterCycle(RosterCycle cycle)
        {
            rosterCycle = cycle;
        }

        public void ClearPayrollCycle()
        {
            Updating(() => payrollCycle.Items.Clear());
        }

        public void AddPayrollCycle(PayrollCycle payrollCycle, bool isSelected)
        {
            AddItem(this.payrollCycle, new Item<PayrollCycle>(payrollCycle, payrollCycle.ToString()), isSelected);
        }

        public void SetWorkType(WorkType newWorkType)
        {
            WorkType = newWorkType;
            ClearWorkingHours();
        }

        public void ClearWorkingHours()
        {
            Updating(() => workingHours.Items.Clear());
        }

        public void AddWorkingHours(WorkingHours workingHours, bool isSelected)
        {
            AddItem(this.workingHours, workingHours, isSelected);
        }

        public void ClearEmployeeCards()
        {
            cards.Items.Clear();
        }

        public void AddCardNumber(string cardNumber)
        {
            cards.Items.Add(cardNumber);
        }

        public void RemoveCardNumber(string cardNumber)
        {
            cards.Items.Remove(cardNumber);
        }

        public void SetLeaveBalances(IEnumerable<EmployeeLeaveBalance> balances)
        {
            this.balances.Items.Clear();
            foreach (EmployeeLeaveBalance balance in balances)
            {
                this.balances.Items.Add(new ListViewItem(balance.DayType.Description) { Tag = balance });
            }
        }

        public void SetLeaveEntitlements(IEnumerable<EmployeeLeaveEntitlement> entitlements)
        {
            this.entitlements.Items.Clear();
            foreach (EmployeeLeaveEntitlement entitlement in entitlements)
            {
                var row = new ListViewItem(entitlement.Entitlement.ToString()) { Tag = entitlement };
                row.SubItems.Add(entitlement.StartDate == DateTime.MinValue ? string.Empty : entitlement.StartDate.ToShortDateString());
                this.entitlements.Items.Add(row);
            }
        }

        public void SetClassificationDefaults(EmployeeClassificationDefaultReferenceType referenceType, IEnumerable<EmployeeClassificationDefault> list)
        {
            ListView defaults = referenceType == EmployeeClassificationDefaultReferenceType.Schedule ? scheduleDefaults : rosterDefaults;
            defaults.Items.Clear();
            foreach (EmployeeClassificationDefault item in list)
            {
                var row = new ListViewItem(item.Reference.Description) { Tag = item };
                row.SubItems.Add(item.Classification.EmployeeType.Description);
                row.SubItems.Add(item.Classification.WageClassification.Description);
                defaults.Items.Add(row);
            }
        }

        public void ClearEmployeeVisas()
        {
            Updating(() => visa.Items.Clear());
        }

        public void AddEmployeeVisa(EmployeeVisa visa, bool isSelected)
        {
            AddItem(this.visa, visa, isSelected);
        }

        public void SetExpiryDate(DateTime expiryDate)
        {
            this.expiryDate.Text = expiryDate == DateTime.MaxValue ? string.Empty : expiryDate.ToShortDateString();
        }

        public void ClearSecurityUserList()
        {
            Updating(() => securityUser.Items.Clear());
        }

        public void AddSecurityUser(SecurityUser user, bool isSelected)
        {
            AddItem(securityUser, user, isSelected);
        }

        public void ClearClassifications()
        {
            classifications.Items.Clear();
        }

        public void AddEmployeeTypeClassification(EmployeeTypeClassification classification)
        {
            var row = new ListViewItem(classification.EmployeeType.Description) { Tag = classification };
            row.SubItems.Add(classification.WageClassification.Description);
            row.SubItems.Add(classification.IsFirst ? "Yes" : string.Empty);
            classifications.Items.Add(row);
        }

        public void RemoveEmployeeTypeClassification(EmployeeTypeClassification classification)
        {
            ListViewItem row = classifications.Items.Cast<ListViewItem>().FirstOrDefault(o => SameClassification((EmployeeTypeClassification)o.Tag, classification));
            if (row != null)
            {
                classifications.Items.Remove(row);
            }
        }
        #endregion

        #region the record's fields
        public string EmployeeName
        {
            set { Text = "Employee - " + value.Trim(); }
        }

        public Guid EmployeeId
        {
            get { return employeeId; }
            set { employeeId = value; }
        }

        public ICode Salutation
        {
            get { return salutation.SelectedItem as ICode; }
            set { SelectWhere<ICode>(salutation, o => value != null && o.Id == value.Id); }
        }

        public int Sex
        {
            get { return sex.SelectedIndex; }
            set { Updating(() => sex.SelectedIndex = value >= 0 && value < sex.Items.Count ? value : -1); }
        }

        public string Surname
        {
            get { return surname.Text; }
            set { SetText(surname, value); }
        }

        public string GivenName
        {
            get { return givenName.Text; }
            set { SetText(givenName, value); }
        }

        public string PreferredName
        {
            get { return preferredName.Text; }
            set { SetText(preferredName, value); }
        }

        public DateTime BirthDate
        {
            get { return birthDate.Value.Date; }
            set { SetDate(birthDate, value); }
        }

        public string Age
        {
            set { age.Text = value; }
        }

        public string Contact
        {
            get { return contact.Text; }
            set { SetText(contact, value); }
        }

        public string ContactPhone
        {
            get { return contactPhone.Text; }
            set { SetText(contactPhone, value); }
        }

        public string Address1
        {
            get { return address1.Text; }
            set { SetText(address1, value); }
        }

        public string Address2
        {
            get { return address2.Text; }
            set { SetText(address2, value); }
        }

        public string Suburb
        {
            get { return suburb.Text; }
            set { SetText(suburb, value); }
        }

        public ICode State
        {
            get { return state.SelectedItem as ICode; }
            set { SelectWhere<ICode>(state, o => value != null && o.Id == value.Id); }
        }

        public string Postcode
        {
            get { return postcode.Text; }
            set { SetText(postcode, value); }
        }

        public string HomePhone
        {
            get { return homePhone.Text; }
            set { SetText(homePhone, value); }
        }

        public string Mobile
        {
            get { return mobile.Text; }
            set { SetText(mobile, value); }
        }

        public DateTime StartDate
        {
            get { return startDate.Value.Date; }
            set { SetDate(startDate, value); }
        }

        public DateTime TerminationDate
        {
            get
            {
                DateTime date;
                return DateTime.TryParse(terminationDate.Text, out date) ? date.Date : DateTime.MinValue;
            }
            set { SetText(terminationDate, value == DateTime.MinValue ? string.Empty : value.ToShortDateString()); }
        }

        public string EMail
        {
            get { return email.Text; }
            set { SetText(email, value); }
        }

        public bool LimitByArea
        {
            get { return limitByArea.Checked; }
            set { Updating(() => limitByArea.Checked = value); }
        }

        public Collection<Guid> LimitedAreas
        {
            get { return new Collection<Guid>(limitedAreas.CheckedItems.Cast<AreaItem>().Select(o => o.Area.Id).ToList()); }
            set
            {
                Updating(() =>
                {
                    for (int i = 0; i < limitedAreas.Items.Count; i++)
                    {
                        limitedAreas.SetItemChecked(i, value != null && value.Contains(((AreaItem)limitedAreas.Items[i]).Area.Id));
                    }
                });
            }
        }

        public WorkType WorkType
        {
            get { return workType.SelectedItem as WorkType; }
            set
            {
                SelectWhere<WorkType>(workType, o => value != null && o.Id == value.Id);
                salaryWeeklyAmount.Enabled = value != null && value.Id == 1;
            }
        }

        public WageAward WageAward
        {
            get { return wageAward.SelectedItem as WageAward; }
            set { SelectWhere<WageAward>(wageAward, o => value != null && o.Id == value.Id); }
        }

        public EmploymentStatus Status
        {
            get { return status.SelectedItem == null ? EmploymentStatus.None : ((Item<EmploymentStatus>)status.SelectedItem).Value; }
            set { SelectWhere<Item<EmploymentStatus>>(status, o => o.Value == value); }
        }

        public PayrollReporting PayrollOptions
        {
            get { return payrollOptions.SelectedItem == null ? PayrollReporting.None : ((Item<PayrollReporting>)payrollOptions.SelectedItem).Value; }
            set { SelectWhere<Item<PayrollReporting>>(payrollOptions, o => o.Value == value); }
        }

        public TaxScale TaxScale
        {
            get { return taxScale.SelectedItem as TaxScale; }
            set { SelectWhere<TaxScale>(taxScale, o => value != null && o.Id == value.Id); }
        }

        public Guid DefaultSundryArea
        {
            get { return defaultArea.SelectedItem == null ? Guid.Empty : ((AreaItem)defaultArea.SelectedItem).Area.Id; }
            set { SelectWhere<AreaItem>(defaultArea, o => o.Area.Id == value); }
        }

        public Guid OREntitlementCode
        {
            get { return orEntitlement.SelectedItem == null ? Guid.Empty : ((Item<Guid>)orEntitlement.SelectedItem).Value; }
            set { SelectWhere<Item<Guid>>(orEntitlement, o => o.Value == value); }
        }

        public bool IntegrateWithPOS
        {
            get { return integrateWithPos.Checked; }
            set { Updating(() => integrateWithPos.Checked = value); }
        }

        public string PointOfSaleUsername
        {
            get { return pointOfSaleUsername.Text; }
            set { pointOfSaleUsername.Text = value; }
        }

        public bool PayrollExtras
        {
            get { return payrollExtras.Checked; }
            set { Updating(() => payrollExtras.Checked = value); }
        }

        public double PreferredHours
        {
            get { return (double)preferredHours.Value; }
            set { SetNumber(preferredHours, (decimal)value); }
        }

        public decimal SalaryWeeklyAmount
        {
            get { return salaryWeeklyAmount.Value; }
            set { SetNumber(salaryWeeklyAmount, value); }
        }

        public string PayrollCode
        {
            get { return payrollCode.Text; }
            set { SetText(payrollCode, value); }
        }

        public bool IsPayrollCodeEditable
        {
            get { return !payrollCode.ReadOnly; }
            set { payrollCode.ReadOnly = !value; }
        }

        public string TaxNo
        {
            get { return taxNo.Text; }
            set { SetText(taxNo, value); }
        }

        public ICode SuperFund
        {
            get { return superFund.SelectedItem as ICode; }
            set { SelectWhere<ICode>(superFund, o => value != null && o.Id == value.Id); }
        }

        public string MemberNo
        {
            get { return memberNo.Text; }
            set { SetText(memberNo, value); }
        }

        public string PayMethod
        {
            get { return payMethod.Text; }
            set { SetText(payMethod, value); }
        }

        public string BSB
        {
            get { return bsb.Text; }
            set { SetText(bsb, value); }
        }

        public string AccountNo
        {
            get { return accountNo.Text; }
            set { SetText(accountNo, value); }
        }

        public string AccountName
        {
            get { return accountName.Text; }
            set { SetText(accountName, value); }
        }

        public string CountryCode
        {
            get { return countryCode.Text; }
            set { SetText(countryCode, value); }
        }

        public string Comments
        {
            get { return comments.Text; }
            set { SetText(comments, value); }
        }

        public string NextCardNumber
        {
            get { return nextCardNumber.Text; }
            set { nextCardNumber.Text = value; }
        }

        public bool ReceiveEmail
        {
            get { return receiveEmail.Checked; }
            set { Updating(() => receiveEmail.Checked = value); }
        }

        public bool ReceiveSms
        {
            get { return receiveSms.Checked; }
            set { Updating(() => receiveSms.Checked = value); }
        }

        public Guid CalendarId
        {
            get { return calendar.SelectedItem == null ? Guid.Empty : ((Item<Guid>)calendar.SelectedItem).Value; }
            set { SelectWhere<Item<Guid>>(calendar, o => o.Value == value); }
        }

        public bool IsSendDetailsToKioskCommandVisible
        {
            get { return sendDetailsToKioskVisible; }
            set
            {
                sendDetailsToKioskVisible = value;
                sendToKiosk.Visible = readFromKiosk.Visible = value;
            }
        }

        public int GracePeriodClockOnMinutes
        {
            get { return (int)graceClockOn.Value; }
            set { SetNumber(graceClockOn, value); }
        }

        public int GracePeriodClockOffMinutes
        {
            get { return (int)graceClockOff.Value; }
            set { SetNumber(graceClockOff, value); }
        }

        public int GracePeriodTotalBreakMinutes
        {
            get { return (int)graceTotalBreak.Value; }
            set { SetNumber(graceTotalBreak, value); }
        }

        public int GracePeriodStartIncrement
        {
            get { return (int)graceStartIncrement.Value; }
            set { SetNumber(graceStartIncrement, value); }
        }

        public int GracePeriodEndIncrement
        {
            get { return (int)graceEndIncrement.Value; }
            set { SetNumber(graceEndIncrement, value); }
        }

        public int GracePeriodBreakLengthIncrement
        {
            get { return (int)graceBreakLengthIncrement.Value; }
            set { SetNumber(graceBreakLengthIncrement, value); }
        }

        public bool IsGracePeriodEnabled
        {
            get { return gracePeriod.Checked; }
            set
            {
                Updating(() => gracePeriod.Checked = value);
                graceClockOn.Enabled = graceClockOff.Enabled = graceTotalBreak.Enabled = value;
                graceStartIncrement.Enabled = graceEndIncrement.Enabled = graceBreakLengthIncrement.Enabled = value;
            }
        }

        public bool OverrideFingerprint
        {
            get { return overrideFingerprint.Checked; }
            set { Updating(() => overrideFingerprint.Checked = value); }
        }

        public int FaceIdUserNumber
        {
            get { return (int)faceIdUserNumber.Value; }
            set { SetNumber(faceIdUserNumber, value); }
        }

        public bool FaceIdAuthorityEnabled
        {
            get { return faceIdAuthorityEnabled; }
            set
            {
                faceIdAuthorityEnabled = value;
                faceIdAuthority.Enabled = value;
            }
        }

        public int FaceIdAuthority
        {
            get { return faceIdAuthority.SelectedItem == null ? 0 : ((Item<int>)faceIdAuthority.SelectedItem).Value; }
            set { SelectWhere<Item<int>>(faceIdAuthority, o => o.Value == value); }
        }
        #endregion

        #region what the buttons do
        /// <summary>
        /// Saves the record when its payroll code passes the payroll product's checks.
        /// </summary>
        private bool SaveEmployee()
        {
            string error = presenter.VerifyPayrollCode(PayrollCode);
            if (!string.IsNullOrEmpty(error))
            {
                DisplayWarning(error, "Payroll code");
                return false;
            }

            if (presenter.LimitedAreas == null)
            {
                presenter.LimitedAreas = LimitedAreas;
            }

            return Run(() =>
            {
                presenter.Save();
                saved = true;
            });
        }

        /// <summary>
        /// Adds a classification: an employee type of the employee's work type and wage award,
        /// then a wage classification of its wage rate.
        /// </summary>
        private void AddClassification()
        {
            var prompt = IoC.Resolve<PromptEmployeeType>();
            if (WorkType != null)
            {
                prompt.WorkTypeId = WorkType.Id;
            }

            if (WageAward != null)
            {
                prompt.WageAwardId = WageAward.Id;
            }

            if (!prompt.Execute().IsOk())
            {
                return;
            }

            var employeeType = (EmployeeType)prompt.Result.ReturnValue;
            Collection<WageClassification> list = presenter.RetrieveWageClassificationList(employeeType.WageRate.ActualWageRate.Id);
            WageClassification wageClassification = list.Count == 1 ? list[0] : Choose("Wage Classification", list);
            if (wageClassification != null)
            {
                presenter.AddEmployeeTypeClassification(new EmployeeTypeClassification { EmployeeType = employeeType, WageClassification = wageClassification });
            }
        }

        private EmployeeTypeClassification SelectedClassification
        {
            get { return classifications.SelectedItems.Count == 0 ? null : (EmployeeTypeClassification)classifications.SelectedItems[0].Tag; }
        }

        private void SetDefaultClassification()
        {
            EmployeeTypeClassification selected = SelectedClassification;
            if (selected == null)
            {
                return;
            }

            presenter.SetDefaultClassification(selected);
            foreach (ListViewItem row in classifications.Items)
            {
                var classification = (EmployeeTypeClassification)row.Tag;
                classification.IsFirst = classification == selected;
                row.SubItems[2].Text = classification.IsFirst ? "Yes" : string.Empty;
            }
        }

        private void ChangeEmployeeType()
        {
            using (var wizard = IoC.Resolve<EmployeeTypeChangeWizardPresenter>())
            {
                wizard.Display(presenter.Employee);
            }

            presenter.Refresh();
        }

        /// <summary>
        /// Adds the classification the employee is rostered (or scheduled) as for a duty.
        /// </summary>
        private void AddClassificationDefault(EmployeeClassificationDefaultReferenceType referenceType)
        {
            EmployeeTypeClassification classification;
            using (var select = IoC.Resolve<EmployeeTypeClassificationSelectPresenter>())
            {
                if (!select.Display(presenter.Employee.Id))
                {
                    return;
                }

                classification = select.SelectedClassification;
            }

            ICode duty = Choose("Duty", presenter.RetrieveDuties());
            if (duty != null)
            {
                presenter.SaveClassificationDefault(referenceType, classification, duty);
            }
        }

        private void AddLeaveEntitlement()
        {
            LeaveEntitlement entitlement = Choose("Leave Entitlement", IoC.Resolve<ILeaveEntitlementManager>().RetrieveList());
            if (entitlement != null)
            {
                presenter.AddEmployeeLeaveEntitlement(new EmployeeLeaveEntitlement { EmployeeId = presenter.Employee.Id, Entitlement = entitlement, StartDate = DateTime.Today });
            }
        }

        private void AdjustLeaveBalance()
        {
            if (balances.SelectedItems.Count == 0)
            {
                return;
            }

            var balance = (EmployeeLeaveBalance)balances.SelectedItems[0].Tag;
            var amount = new NumberBox { Minimum = -10000, Maximum = 10000, DecimalPlaces = 2, Width = 100 };
            var reason = new TextBox { Width = 240 };
            if (Ask("Adjust " + balance.DayType.Description, new Control[] { new Label { Text = "Hours", AutoSize = true }, amount, new Label { Text = "Reason", AutoSize = true }, reason }))
            {
                presenter.WriteLeaveAdjustment(balance, amount.Value, reason.Text);
            }
        }
        #endregion

        #region helpers
        private static ComboBox Choice()
        {
            return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        }

        private static TextBox Box(int width)
        {
            return new TextBox { Width = width };
        }

        private static CheckBox Check(string text)
        {
            return new CheckBox { Text = text, AutoSize = true };
        }

        private static DateTimePicker Date()
        {
            return new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        }

        private static NumericUpDown Number(int maximum)
        {
            return new NumberBox { Maximum = maximum, Width = 80 };
        }

        private static ListView List(params object[] columns)
        {
            var list = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
            for (int i = 0; i < columns.Length; i += 2)
            {
                list.Columns.Add((string)columns[i], (int)columns[i + 1]);
            }

            return list;
        }

        private static TableLayoutPanel Fields()
        {
            return new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(8) };
        }

        private static Control Row(params Control[] controls)
        {
            var row = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(0), WrapContents = false };
            row.Controls.AddRange(controls);
            return row;
        }

        private static void Add(TableLayoutPanel fields, string caption, Control control)
        {
            fields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
        }

        private static void AddAreas(List<AreaItem> areas, Area area, string indent)
        {
            areas.Add(new AreaItem(area, indent + area.Description));
            foreach (Area child in area.Children)
            {
                AddAreas(areas, child, indent + "    ");
            }
        }

        private static bool SameClassification(EmployeeTypeClassification a, EmployeeTypeClassification b)
        {
            return a.EmployeeType.Id == b.EmployeeType.Id && a.WageClassification.Id == b.WageClassification.Id;
        }

        private void Changed(Control control, Action change)
        {
            var box = control as ComboBox;
            if (box != null)
            {
                box.SelectedIndexChanged += (s, e) => Change(change);
            }
            else
            {
                control.TextChanged += (s, e) => Change(change);
            }
        }

        private void Change(Action change)
        {
            if (!updating && presenter != null)
            {
                Run(change);
            }
        }

        private bool Run(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        private void Updating(Action action)
        {
            bool was = updating;
            updating = true;
            try
            {
                action();
            }
            finally
            {
                updating = was;
            }
        }

        private void SetText(TextBox box, string value)
        {
            Updating(() => box.Text = value ?? string.Empty);
        }

        private void SetDate(DateTimePicker picker, DateTime value)
        {
            Updating(() => picker.Value = value < picker.MinDate ? DateTime.Today : value > picker.MaxDate ? picker.MaxDate : value);
        }

        private void SetNumber(NumericUpDown box, decimal value)
        {
            Updating(() => box.Value = Math.Max(box.Minimum, Math.Min(box.Maximum, value)));
        }

        private void Fill(ComboBox box, System.Collections.IEnumerable items)
        {
            Updating(() =>
            {
                box.Items.Clear();
                foreach (object item in items)
                {
                    box.Items.Add(item);
                }
            });
        }

        private void AddItem(ComboBox box, object item, bool isSelected)
        {
            Updating(() =>
            {
                box.Items.Add(item);
                if (isSelected)
                {
                    box.SelectedItem = item;
                }
            });
        }

        private void SelectWhere<T>(ComboBox box, Func<T, bool> match) where T : class
        {
            Updating(() => box.SelectedItem = box.Items.OfType<T>().FirstOrDefault(match));
        }

        /// <summary>
        /// Asks the user for one of the items; null when none is chosen.
        /// </summary>
        private T Choose<T>(string caption, IEnumerable<T> items) where T : class
        {
            var list = new ListBox { Width = 300, Height = 180 };
            foreach (T item in items)
            {
                list.Items.Add(item);
            }

            return Ask(caption, new Control[] { list }) ? list.SelectedItem as T : null;
        }

        private bool Ask(string caption, Control[] controls)
        {
            using (var dialog = new Form { Text = caption, StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink })
            {
                var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8) };
                panel.Controls.AddRange(controls);
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var buttons = new FlowLayoutPanel { AutoSize = true };
                buttons.Controls.AddRange(new Control[] { ok, cancel });
                panel.Controls.Add(buttons);
                dialog.Controls.Add(panel);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                return dialog.ShowDialog(this) == DialogResult.OK;
            }
        }

        /// <summary>
        /// A value shown in a list by its caption.
        /// </summary>
        private class Item<T>
        {
            public Item(T value, string caption)
            {
                Value = value;
                Caption = caption;
            }

            public T Value { get; private set; }

            public string Caption { get; private set; }

            public override string ToString()
            {
                return Caption;
            }
        }

        /// <summary>
        /// An area in the lists of areas, indented under its site.
        /// </summary>
        private class AreaItem
        {
            public AreaItem(Area area, string caption)
            {
                Area = area;
                Caption = caption;
            }

            public Area Area { get; private set; }

            public string Caption { get; private set; }

            public override string ToString()
            {
                return Caption;
            }
        }
        #endregion
    }
}

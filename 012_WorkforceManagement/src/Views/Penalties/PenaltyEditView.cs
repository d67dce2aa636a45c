using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Penalties
{
    /// <summary>
    /// One penalty or allowance: its description, penalty type, whether it is active and the wage
    /// awards it is limited to, with the editor of its penalty type's settings below; OK saves
    /// through the presenter and stays open when the presenter refuses.
    /// </summary>
    public class PenaltyEditView : Form, IPenaltyEditView
    {
        private readonly TextBox description = new TextBox { Width = 320, MaxLength = 100 };
        private readonly ComboBox penaltyType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 320, DisplayMember = "Description" };
        private readonly CheckBox active = new CheckBox { Text = "Active", AutoSize = true };
        private readonly TextBox comments = new TextBox { Multiline = true, ReadOnly = true, Width = 520, Height = 40, ScrollBars = ScrollBars.Vertical };
        private readonly CheckBox limitedByWageAward = new CheckBox { Text = "Only for these wage awards", AutoSize = true };
        private readonly CheckedListBox wageAwards = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
        private readonly Panel editorHost = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        private readonly Button ok = new Button { Text = "OK" };
        private readonly AppliedShiftLoadingPenaltyEdit appliedShiftLoading = new AppliedShiftLoadingPenaltyEdit();
        private readonly BreakTimePenaltyEdit breakTime = new BreakTimePenaltyEdit();
        private readonly BrokenWorkdayPenaltyEdit brokenWorkday = new BrokenWorkdayPenaltyEdit();
        private readonly GeneralAllowancePenaltyEdit generalAllowance = new GeneralAllowancePenaltyEdit();
        private readonly HigherDutiesPenaltyEdit higherDuties = new HigherDutiesPenaltyEdit();
        private readonly HoursPerWeekPenaltyEdit hoursPerWeek = new HoursPerWeekPenaltyEdit();
        private readonly MinHoursPerShiftPenaltyEdit minimumHoursPerShift = new MinHoursPerShiftPenaltyEdit();
        private readonly MixedFunctionPenaltyEdit mixedFunction = new MixedFunctionPenaltyEdit();
        private readonly OvertimePenaltyEdit overtime = new OvertimePenaltyEdit();
        private readonly SpecialTimePenaltyEdit specialTime = new SpecialTimePenaltyEdit();
        private PenaltyEditPresenter presenter;
        private bool updating;
        private bool validationFailed;
        private bool readOnly;

        public PenaltyEditView()
        {
            Text = "Penalty or Allowance";
            ClientSize = new Size(980, 600);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;

            var top = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
            AddRow(top, "Description", description);
            AddRow(top, "Penalty type", penaltyType);
            AddRow(top, string.Empty, active);
            AddRow(top, "Comments", comments);

            var awards = new Panel { Dock = DockStyle.Right, Width = 210, Padding = new Padding(8) };
            limitedByWageAward.Dock = DockStyle.Top;
            awards.Controls.Add(wageAwards);
            awards.Controls.Add(limitedByWageAward);

            foreach (Control editor in Editors)
            {
                editor.Dock = DockStyle.Fill;
                editor.Visible = false;
                editorHost.Controls.Add(editor);
            }

            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(editorHost);
            Controls.Add(awards);
            Controls.Add(top);
            Controls.Add(buttons);
            CancelButton = cancel;

            description.TextChanged += (s, e) => { if (!updating && presenter != null) presenter.SetDescription(description.Text); };
            active.CheckedChanged += (s, e) => { if (!updating && presenter != null) presenter.SetIsActive(active.Checked); };
            penaltyType.SelectedIndexChanged += OnPenaltyTypeChanged;
            limitedByWageAward.CheckedChanged += (s, e) =>
            {
                wageAwards.Enabled = limitedByWageAward.Checked && !readOnly;
                if (!updating && presenter != null) presenter.SetIsLimitedByWageAward(limitedByWageAward.Checked);
            };
            wageAwards.ItemCheck += (s, e) => { if (!updating && presenter != null) presenter.RequiresSave = true; };
            ok.Click += OnOk;
        }

        private IEnumerable<Control> Editors
        {
            get
            {
                return new Control[] { appliedShiftLoading, breakTime, brokenWorkday, generalAllowance, higherDuties,
                    hoursPerWeek, minimumHoursPerShift, mixedFunction, overtime, specialTime };
            }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public void AttachPresenter(PenaltyEditPresenter presenter)
        {
            this.presenter = presenter;
            appliedShiftLoading.Presenter = breakTime.Presenter = brokenWorkday.Presenter = generalAllowance.Presenter =
                higherDuties.Presenter = hoursPerWeek.Presenter = minimumHoursPerShift.Presenter = mixedFunction.Presenter =
                overtime.Presenter = specialTime.Presenter = presenter;
        }

        public void DetachPresenter()
        {
            AttachPresenter(null);
        }

        public bool IsLimitedByWageAward
        {
            get { return limitedByWageAward.Checked; }
            set { Quietly(() => limitedByWageAward.Checked = value); }
        }

        public void AddPenaltyType(PenaltyType type, bool isSelected)
        {
            Quietly(() =>
            {
                penaltyType.Items.Add(type);
                if (isSelected)
                {
                    penaltyType.SelectedItem = type;
                    ShowEditor(type.Classification);
                }
            });
        }

        public void ClearPenaltyTypes()
        {
            Quietly(() => penaltyType.Items.Clear());
        }

        public void AddWageAward(WageAward wageAward, bool isSelected)
        {
            Quietly(() => wageAwards.Items.Add(wageAward, isSelected));
        }

        public void ClearWageAwards()
        {
            Quietly(() => wageAwards.Items.Clear());
        }

        public IEnumerable<WageAward> SelectWageAwardList()
        {
            return wageAwards.CheckedItems.Cast<WageAward>().ToList();
        }

        public IBreakTimePenaltyEdit BreakTimePenaltyEditor
        {
            get { return breakTime; }
        }

        public IBrokenWorkdayPenaltyEdit BrokenworkdayPenaltyEditor
        {
            get { return brokenWorkday; }
        }

        public IGeneralAllowancePenaltyEdit GeneralAllowancePenaltyEditor
        {
            get { return generalAllowance; }
        }

        public IHigherDutiesPenaltyEdit HigherDutiesPenaltyEditor
        {
            get { return higherDuties; }
        }

        public IHoursPerWeekPenaltyEdit HoursPerWeekEditor
        {
            get { return hoursPerWeek; }
        }

        public IMinHoursPerShiftPenaltyEdit MinimumHoursPerShiftPenaltyEditor
        {
            get { return minimumHoursPerShift; }
        }

        public IMixedFunctionPenaltyEdit MixedFunctionPenaltyEditor
        {
            get { return mixedFunction; }
        }

        public IOvertimePenaltyEdit OvertimePenaltyEditor
        {
            get { return overtime; }
        }

        public ISpecialTimePenaltyEdit SpecialTimePenaltyEditor
        {
            get { return specialTime; }
        }

        public IAppliedShiftLoadingPenaltyEdit AppliedShiftLoadingEditor
        {
            get { return appliedShiftLoading; }
        }

        public void ClearEditors()
        {
            ShowEditor(PenaltyClassification.None);
        }

        public string Comments
        {
            get { return comments.Text; }
            set { comments.Text = value; }
        }

        public string Description
        {
            get { return description.Text; }
            set { Quietly(() => description.Text = value); }
        }

        public bool IsActive
        {
            get { return active.Checked; }
            set { Quietly(() => active.Checked = value); }
        }

        public bool IsActiveVisible
        {
            get { return active.Visible; }
            set { active.Visible = value; }
        }

        public bool IsAllowedToChangePenaltyType
        {
            get { return penaltyType.Enabled; }
            set { penaltyType.Enabled = value; }
        }

        /// <summary>
        /// A penalty shown to a user who may not edit it: nothing can be changed or saved.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                description.ReadOnly = value;
                active.Enabled = !value;
                limitedByWageAward.Enabled = !value;
                wageAwards.Enabled = !value && limitedByWageAward.Checked;
                editorHost.Enabled = !value;
                ok.Enabled = !value;
            }
        }

        public bool RequiresSave { get; set; }

        public void SendValidationError(string message)
        {
            validationFailed = true;
            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void OnPenaltyTypeChanged(object sender, EventArgs e)
        {
            var type = penaltyType.SelectedItem as PenaltyType;
            if (updating || presenter == null || type == null)
            {
                return;
            }

            ShowEditor(type.Classification);
            presenter.ChangePenaltyType(type);
        }

        private void OnOk(object sender, EventArgs e)
        {
            // A failed check keeps the changes pending, so the presenter checks them again at the
            // next OK and the editor stays open while they fail.
            if (RequiresSave)
            {
                validationFailed = false;
            }

            presenter.Save();
            if (!validationFailed)
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Shows the editor of the classification's settings, the one that the presenter fills
        /// for it; a classification without settings shows none.
        /// </summary>
        private void ShowEditor(PenaltyClassification classification)
        {
            Control shown = EditorFor(classification);
            foreach (Control editor in Editors)
            {
                editor.Visible = editor == shown;
            }
        }

        private Control EditorFor(PenaltyClassification classification)
        {
            switch (classification)
            {
                case PenaltyClassification.AppliedShiftLoading: return appliedShiftLoading;
                case PenaltyClassification.MixedFunction: return mixedFunction;
                case PenaltyClassification.BreakTime: return breakTime;
                case PenaltyClassification.GeneralAllowance: return generalAllowance;
                case PenaltyClassification.BrokenWorkDay: return brokenWorkday;
                case PenaltyClassification.HigherDuties: return higherDuties;
                case PenaltyClassification.MinimumHoursPerShift: return minimumHoursPerShift;
                case PenaltyClassification.SpecialTimeRemoval: return specialTime;
                case PenaltyClassification.HoursPerWeek: return hoursPerWeek;
                case PenaltyClassification.OvertimeRemoval: return overtime;
                default: return null;
            }
        }

        private void Quietly(Action change)
        {
            bool was = updating;
            updating = true;
            try
            {
                change();
            }
            finally
            {
                updating = was;
            }
        }

        private static void AddRow(TableLayoutPanel grid, string caption, Control control)
        {
            grid.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            grid.Controls.Add(control);
        }

        #region What the penalty type editors share

        /// <summary>
        /// A grid of captions and fields for a penalty type editor: a row per caption, the
        /// caption first.
        /// </summary>
        internal static TableLayoutPanel Grid(int columns)
        {
            return new TableLayoutPanel { ColumnCount = columns, AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(8) };
        }

        internal static void Row(TableLayoutPanel grid, string caption, params Control[] fields)
        {
            grid.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            foreach (Control field in fields)
            {
                grid.Controls.Add(field);
            }

            for (int column = fields.Length + 1; column < grid.ColumnCount; column++)
            {
                grid.Controls.Add(new Label { AutoSize = true });
            }
        }

        internal static NumericUpDown Number(decimal minimum, decimal maximum, int decimalPlaces, decimal increment)
        {
            return new NumberBox { Minimum = minimum, Maximum = maximum, DecimalPlaces = decimalPlaces, Increment = increment, Width = 90 };
        }

        /// <summary>
        /// Hours in quarters of an hour, as the presenter checks them.
        /// </summary>
        internal static NumericUpDown Hours(decimal maximum)
        {
            return Number(0, maximum, 2, 0.25m);
        }

        internal static NumericUpDown Amount()
        {
            return Number(-9999.99m, 9999.99m, 2, 1);
        }

        internal static void Show(NumericUpDown field, double value)
        {
            field.Value = Math.Max(field.Minimum, Math.Min(field.Maximum, (decimal)value));
        }

        internal static DateTimePicker Time()
        {
            return new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "hh:mm tt", ShowUpDown = true, Width = 100 };
        }

        /// <summary>
        /// The time of day as the penalties keep it: 18:30 is 1830.
        /// </summary>
        internal static int TimeCode(DateTimePicker field)
        {
            return DateUtilities.DecodeTime(field.Value);
        }

        internal static ComboBox Choices<T>(IDictionary<T, string> choices)
        {
            var box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, DisplayMember = "Value" };
            foreach (KeyValuePair<T, string> choice in choices)
            {
                box.Items.Add(choice);
            }

            return box;
        }

        internal static void Select<T>(ComboBox box, T value)
        {
            box.SelectedIndex = box.Items.Cast<KeyValuePair<T, string>>().ToList().FindIndex(o => Equals(o.Key, value));
        }

        internal static T Selected<T>(ComboBox box)
        {
            return box.SelectedItem == null ? default(T) : ((KeyValuePair<T, string>)box.SelectedItem).Key;
        }

        /// <summary>
        /// The days a penalty applies on, as the presenter sets them: the weekdays together,
        /// Saturday, Sunday, or every day.
        /// </summary>
        internal static FlowLayoutPanel Days(CheckBox weekdays, CheckBox saturday, CheckBox sunday, CheckBox everyDay)
        {
            weekdays.Text = "Weekdays";
            saturday.Text = "Saturday";
            sunday.Text = "Sunday";
            everyDay.Text = "Every day";
            var days = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            foreach (CheckBox box in new[] { weekdays, saturday, sunday, everyDay })
            {
                box.AutoSize = true;
                days.Controls.Add(box);
            }

            return days;
        }

        internal static void ShowDays(Collection<DayOfWeek> days, CheckBox weekdays, CheckBox saturday, CheckBox sunday, CheckBox everyDay)
        {
            var weekDays = new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday };
            weekdays.Checked = weekDays.All(days.Contains);
            saturday.Checked = days.Contains(DayOfWeek.Saturday);
            sunday.Checked = days.Contains(DayOfWeek.Sunday);
            everyDay.Checked = weekdays.Checked && saturday.Checked && sunday.Checked;
        }

        /// <summary>
        /// Prints a penalty type editor as it is shown.
        /// </summary>
        internal static void Print(Control editor)
        {
            using (var image = new Bitmap(editor.Width, editor.Height))
            using (var document = new PrintDocument { DocumentName = editor.Text })
            {
                editor.DrawToBitmap(image, new Rectangle(Point.Empty, editor.Size));
                document.PrintPage += (s, e) => e.Graphics.DrawImage(image, e.MarginBounds.Location);
                document.Print();
            }
        }

        #endregion
    }
}

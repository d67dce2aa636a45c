using System;
using System.Windows.Forms;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.Penalties
{
    /// <summary>
    /// The settings of a higher duties penalty, part of the penalty editor: the higher
    /// classification it pays.
    /// </summary>
    public class HigherDutiesPenaltyEdit : UserControl, IHigherDutiesPenaltyEdit
    {
        private readonly NumericUpDown higherClassification = PenaltyEditView.Number(0, 999, 0, 1);
        private bool updating;

        public HigherDutiesPenaltyEdit()
        {
            Text = "Higher duties";
            var grid = PenaltyEditView.Grid(2);
            PenaltyEditView.Row(grid, "Higher classification", higherClassification);
            Controls.Add(grid);

            higherClassification.ValueChanged += (s, e) => Call(p => HigherClassification = p.SetHigherClassification((int)higherClassification.Value));
        }

        internal PenaltyEditPresenter Presenter { get; set; }

        public void Clear()
        {
            HigherClassification = 0;
        }

        public int HigherClassification
        {
            get { return (int)higherClassification.Value; }
            set { Quietly(() => PenaltyEditView.Show(higherClassification, value)); }
        }

        public void Print()
        {
            PenaltyEditView.Print(this);
        }

        private void Call(Action<PenaltyEditPresenter> change)
        {
            if (!updating && Presenter != null)
            {
                change(Presenter);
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
    }
}

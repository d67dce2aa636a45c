using System.Windows.Forms;

namespace WorkforceManagement.Views
{
    /// <summary>
    /// The number box of the forms: a NumericUpDown whose typed text counts from the first key.
    /// Mono's box marks its own text changes (ChangingText) and takes the next TextChanged for
    /// one of them; where the formatted text is what the box already shows (Maximum or
    /// DecimalPlaces set, the value shown again) no TextChanged comes, so the mark stayed and
    /// the user's next change was never committed to Value nor raised ValueChanged.
    /// </summary>
    public class NumberBox : NumericUpDown
    {
        protected override void UpdateEditText()
        {
            base.UpdateEditText();
            ChangingText = false;
        }
    }
}

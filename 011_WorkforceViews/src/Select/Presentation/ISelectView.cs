using System.Collections.Generic;
using RENDALOR.Select;

namespace Select.Presentation
{
    /// <summary>
    /// The screen that lists the records of a selection (the shown fields as columns), searches
    /// them and lets the user pick one or, where allowed, several.
    /// </summary>
    public interface ISelectView
    {
        void AttachPresenter(RENDALORSelectPresenter presenter);
        void RemovePresenter();

        string Caption { set; }
        string Description { set; }
        bool AllowMultiSelect { set; }

        void SetFields(IEnumerable<SQLFilterField> fields);
        void SetRecords(IEnumerable<SQLFilterResult> records);

        IEnumerable<SQLFilterResult> SelectedRecords { get; }

        /// <summary>
        /// Shows the screen; true when the user chose OK.
        /// </summary>
        bool Display();
    }
}

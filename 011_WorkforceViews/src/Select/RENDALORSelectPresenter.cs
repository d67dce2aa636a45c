using System;
using System.Linq;
using Select.Presentation;

namespace RENDALOR.Select
{
    /// <summary>
    /// Shows a RENDALORSelect on its view: the shown fields and the records, again for each search
    /// text the user enters. When the user chooses OK, the records picked on the view become the
    /// selection's SelectedRecords and Display returns true.
    /// </summary>
    public class RENDALORSelectPresenter
    {
        private ISelectView m_view;
        private RENDALORSelect m_model;

        public RENDALORSelectPresenter(ISelectView view)
        {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;
        }

        public void AttachModel(RENDALORSelect model)
        {
            if (model == null) throw new ArgumentNullException("model");
            m_model = model;
        }

        public void Search(string text)
        {
            m_view.SetRecords(m_model.Retrieve(text));
        }

        public bool Display()
        {
            if (m_model == null) throw new InvalidOperationException("No selection attached");

            m_view.AttachPresenter(this);
            try
            {
                m_view.Caption = m_model.Caption;
                m_view.Description = m_model.Description;
                m_view.AllowMultiSelect = m_model.AllowMultiSelect;
                m_view.SetFields(m_model.Fields.Where(o => o.Visible));
                Search(String.Empty);

                if (!m_view.Display())
                {
                    return false;
                }
                m_model.SelectedRecords.Clear();
                m_model.SelectedRecords.AddRange(m_view.SelectedRecords);
                return true;
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }
    }
}

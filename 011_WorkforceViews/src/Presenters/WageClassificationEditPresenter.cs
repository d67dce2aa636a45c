/*
 * Drives a modal dialog that edits one wage classification's description, rate and category number
 * against its sibling classifications. The flag and limit setters push captions and numeric bounds
 * to the view as soon as they are assigned, so they should be set before Edit. Edit snapshots the
 * siblings and hands off to DoEdit, which fills the view, shows it and copies the entered values
 * back only when the dialog is confirmed. The Validate methods return an empty string when input
 * is acceptable and a message otherwise. The duplicate check depends on the record under edit,
 * which is held only while the dialog is open.
 */
namespace Workforce.Views.Presenters
{
    using Workforce.Views.Interfaces;
    using System.Collections.Generic;
    using Workforce.LorlaTor.Core;
    using RENDALOR.Configuration;
    using Workforce.LorlaTor.Services.Interfaces;

    public class WageClassificationEditPresenter : System.IDisposable
    {
        readonly IWageClassificationEditView m_view;
        /// <summary>
        /// Snapshot of the sibling classifications taken in Edit; while it is still null,
        /// IsExistingClassification reports no duplicate.
        /// </summary>
        private List<WageClassification> m_currentList;
        private IPayrollInterface m_payrollInterface;
        /// <summary>
        /// The record being edited; it is set only while DoEdit runs and is cleared in its finally
        /// block, so the duplicate check that reads its Id is meant to run while the view is
        /// displayed.
        /// </summary>
        private WageClassification m_current;
        bool m_IsAgeBasedClassification;

        public WageClassificationEditPresenter(IWageClassificationEditView view, IPayrollInterface payrollInterface)
        {
            if (view == null) throw new System.ArgumentNullException("view");
            m_view = view;
            m_view.AttachPresenter(this);

            if (payrollInterface == null) throw new System.ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;
        }

        private bool m_IsRatePercentBased;

        /// <summary>
        /// Besides switching the view's rate label, this flag picks the upper limit and wording
        /// that ValidateRate uses.
        /// </summary>
        public bool IsRatePercentBased
        {
            get
            {
                return m_IsRatePercentBased;
            }
            set
            {
                m_IsRatePercentBased = value;
                if (value) m_view.RateLabel = "%";
                else m_view.RateLabel = "$";
            }
        }

        private int m_minimumClassification = 0;

        /// <summary>
        /// Pushed to the view as a bound and also used by DoEdit to replace an out-of-range stored
        /// category.
        /// </summary>
        public int MinimumClassificationNumber
        {
            get
            {
                return m_minimumClassification;
            }
            set
            {
                m_minimumClassification = value;
                m_view.MinimumClassificationNumber(value);
            }
        }

        /// <summary>
        /// int.MaxValue leaves the upper bound open until a caller sets one.
        /// </summary>
        private int m_maximumClassification = int.MaxValue;

        public int MaximumClassificationNumber
        {
            get
            {
                return m_maximumClassification;
            }
            set
            {
                m_maximumClassification = value;
                m_view.MaximumClassificationNumber(value);
            }
        }

        public bool IsAgedBasedClassification
        {
            get
            {
                return m_IsAgeBasedClassification;
            }
            set
            {
                m_IsAgeBasedClassification = value;
                if (value)
                {
                    m_view.ClassificationCaption = "Age";
                }
                else
                {
                    m_view.ClassificationCaption = "Classification";
                }
            }
        }

        /// <summary>
        /// Percent rates must parse to a value from 0 to 100 and monetary rates to a value from 0
        /// to 9999.9999, both ends inclusive; for example "150" fails when percent-based but passes
        /// as a monetary amount, and any text that does not parse also fails.
        /// </summary>
        public string ValidateRate(string rate)
        {
            decimal MaxRate = 100;
            string measure = "percentage";
            if (!m_IsRatePercentBased)
            {
                MaxRate = 9999.9999M;
                measure = "monetary";
            }
            decimal Rate = 0;
            if (!decimal.TryParse(rate, out Rate) || Rate < 0 || Rate > MaxRate)
            {
                return string.Format("Rate is too long.\nPlease provide a {0} amount, at least 0, at most {1}.", measure, MaxRate);
            }
            return string.Empty;

        }

        public string ValidateDescription(string description)
        {
            // The text is trimmed and capitalised before the length check, the same change DoEdit
            // applies on save, so a description of only spaces counts as empty.
            string DescriptionValue = StringUtilities.Capitalise(description.Trim());
            if (!StringUtilities.IsWithinLength(DescriptionValue, 1, 50))
            {
                return "Description is a required field\nMinimum 1 character maximum 50";
            }
            return string.Empty;
        }

        public string ValidateClassification()
        {
            if (IsExistingClassification())
            {
                return "This category is already used in this wage rate";
            }
            return string.Empty;
        }

        public string ValidatePayrollCode(string itemCode)
        {
            if (!m_payrollInterface.Validator.IsValidWageRate(itemCode))
            {
                return m_payrollInterface.Validator.LastError;
            }
            return string.Empty;
        }

        /// <summary>
        /// A category clashes only if another record, with a different Id, already uses it, so
        /// keeping the current record's own category is not a duplicate.
        /// </summary>
        public bool IsExistingClassification()
        {

            if (m_currentList != null)
            {
                WageClassification wageClassification = m_currentList.Find(o => o.Category == m_view.Classification);
                if (wageClassification != null)
                {
                    return wageClassification.Id != m_current.Id;
                }
            }
            return false;
        }


        private bool DoEdit(WageClassification wageClassification)
        {
            m_current = wageClassification;
            try
            {
                m_view.Description = wageClassification.Description;
                m_view.Rate = wageClassification.Rate;

                // make sure the category is kosher...
                if (wageClassification.Category < m_minimumClassification || wageClassification.Category > m_maximumClassification)
                {
                    m_view.Classification = m_minimumClassification;
                }
                else
                {
                    m_view.Classification = wageClassification.Category;
                }

                // The record is changed in place only when the dialog is confirmed; on cancel it
                // keeps its original values and false is returned.
                if (m_view.Display())
                {
                    wageClassification.Description = StringUtilities.Capitalise(m_view.Description.Trim());
                    wageClassification.Rate = m_view.Rate;
                    wageClassification.Category = m_view.Classification;
                    return true;
                }
                return false;
            }
            finally
            {
                m_current = null;
            }
        }

        public bool Edit(WageClassification wageClassification, IEnumerable<WageClassification> currentClassifications)
        {
            // Copying into a new list keeps the duplicate check from seeing later changes to the
            // caller's collection.
            m_currentList = new List<WageClassification>(currentClassifications);
            return DoEdit(wageClassification);
        }

        public void Dispose()
        {
            m_view.Dispose();
        }

    }

}

/*
 * Edits the report batches of the configured group. Display loads the group's batches and the
 * exportable reports into the view, and the user's edits change ReportBatch objects in place. A
 * ModificationList records which batches were added, changed or removed, and Save writes those
 * records to the batch manager inside one transaction. The counter m_updating marks stretches
 * where the presenter itself drives the view, and SelectReport ignores selection callbacks during
 * them. Pending changes are dropped when Display returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using ReportModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.ReportEditor;

namespace Workforce.Views.Presenters
{
    public class ReportBatchPresenter : ICustomConfigurationEditor
    {
        /// <summary>
        /// Batches created or edited (UpdatedRecords) and removed (RemovedRecords) since the last
        /// Save or Display.
        /// </summary>
        private ModificationList<ReportBatch> m_modified = new ModificationList<ReportBatch>();
        /// <summary>
        /// This is a nesting counter rather than a flag because NewBatch and Display call
        /// SelectReportBatch, which raises it again. SelectReport acts only at zero.
        /// </summary>
        private int m_updating;
        /// <summary>
        /// Batch whose reports are shown as ticked; SelectReport edits this one.
        /// </summary>
        private ReportBatch m_selected;
        private IConfiguration m_configuration;
        private IReportBatchEditorView m_view;
        private IReportBatchManager m_reportBatchManager;
        /// <summary>
        /// Group id read from configuration in Display and given to each new batch.
        /// </summary>
        private Guid m_groupId;

        public ReportBatchPresenter(IReportBatchEditorView view, IConfiguration configuration, IReportBatchManager reportBatchManager)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            m_view = view;

            if (reportBatchManager == null)
                throw new ArgumentNullException("reportBatchManager");
            m_reportBatchManager = reportBatchManager;

            if (configuration == null)
                throw new ArgumentNullException("configuration");
            m_configuration = configuration;
        }

        /// <summary>
        /// Clears the view's selection and ticks each report id in the batch. m_updating is raised
        /// so the resulting SelectReport calls do not edit the batch. A null batch leaves the
        /// current selection as it is.
        /// </summary>
        public void SelectReportBatch(ReportBatch batch)
        {
            if (batch != null)
            {
                m_updating++;
                try
                {
                    m_view.ResetSelection();
                    m_selected = batch;
                    foreach (Guid report in batch.Reports)
                    {
                        m_view.SelectReport(report);
                    }
                }
                finally
                {
                    m_updating--;
                }
            }
        }

         /// <summary>
         /// Adds or removes the report's id on the selected batch and queues the batch for saving.
         /// Does nothing while m_updating is above zero or when no batch is selected.
         /// </summary>
         public void SelectReport(ReportDetail report, bool isSelected)
        {
                if (m_updating == 0)
                {
                    if (m_selected != null && report != null)
                    {
                        m_view.RequiresSave = true;
                        if (isSelected)
                            m_selected.AddReport(new Guid(report.Id));
                        else
                            m_selected.RemoveReport(new Guid(report.Id));
                        m_modified.Update(m_selected);
                    }
                }
        }

        /// <summary>
        /// After the user confirms, removes the batch from the view and queues it for deletion.
        /// m_selected is cleared so later ticks cannot edit the removed batch.
        /// </summary>
        public void RemoveBatch(ReportBatch batch)
        {
            m_updating++;
            try
            {
                if (batch != null)
                {
                    if (m_view.DisplayPrompt("Remove this batch?", "Please Choose..."))
                    {
                        m_selected = null;
                        m_view.ResetSelection();
                        m_view.RemoveReportBatch(batch);
                        m_modified.Remove(batch);
                        m_view.RequiresSave = true;
                    }
                }
            }
            finally
            {
                m_updating--;
            }
        }

        /// <summary>
        /// Creates a batch for the current group, selects it before adding it to the view, and
        /// queues it as updated so Save will persist it.
        /// </summary>
        public void NewBatch()
        {
            m_updating++;
            try
            {
                var newBatch = new ReportBatch();
                newBatch.GroupId = m_groupId;
                SelectReportBatch(newBatch);
                m_view.AddReportBatch(newBatch);
                m_modified.Update(newBatch);
                m_view.RequiresSave = true;
            }
            finally
            {
                m_updating--;
            }
        }

        /// <summary>
        /// This setter and the two below change the batch in place and queue it for saving; a null
        /// batch is ignored.
        /// </summary>
        public void SetIncludePayrollFiles(ReportBatch batch, bool includePayroll)
        {
            if (batch != null)
            {
                batch.IncludePayroll = includePayroll;
                m_modified.Update(batch);
                m_view.RequiresSave = true;
            }
        }

        public void SetRecipients(ReportBatch batch, string email)
        {
            if (batch != null)
            {
                batch.Recipients = email;
                m_modified.Update(batch);
                m_view.RequiresSave = true;
            }
        }

        public void SetDescription(ReportBatch batch, string description)
        {
            if (batch != null)
            {
                batch.Description = description; 
                m_modified.Update(batch);
                m_view.RequiresSave = true;
            }
        }

        /// <summary>
        /// Creates or updates every queued batch, then deletes every removed one, all in one
        /// transaction. If any call throws, scope.Complete is skipped and the transaction is not
        /// committed. The pending list is then kept, so a later Save can retry.
        /// </summary>
        public void Save()
        {
            using (var scope = TransactionScopeBuilder.CreateDefault())
            {
                foreach (var report in m_modified.UpdatedRecords)
                {
                    // A batch still carrying Guid.Empty has never been stored and is created;
                    // others are updated by id.
                    if (report.Id == Guid.Empty)
                        m_reportBatchManager.Create(report);
                    else
                        m_reportBatchManager.Update(report.Id, report);
                }
                foreach (var report in m_modified.RemovedRecords)
                {
                    m_reportBatchManager.Delete(report);
                }
                scope.Complete();
            }
            m_view.RequiresSave = false;
            m_modified.Clear();
        }

        /// <summary>
        /// Adds to the view, sorted by name, one entry per exportable ReportAttribute on each
        /// exported type in Workforce.Reports.dll from the application's base directory.
        /// </summary>
        private void LoadExportReports()
        {
            var rps = new System.Collections.Generic.List<ReportDetail>();

            var asm = Assembly.LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Workforce.Reports.dll"));
            var types = asm.GetExportedTypes();
            foreach (var type in types)
            {
                var atts = type.GetCustomAttributes(typeof(ReportAttribute), false);
                foreach (var att in atts)
                {
                    var ra = att as ReportAttribute;
                    if (ra.IsExportable)
                        rps.Add(new ReportDetail(ra.Guid, ra.CategoryGuid, ra.Description, type, ra.Comment, ra.SubCategoryGuid, ra.Executer));
                }
            }
            foreach (var r in rps.OrderBy(o => o.Name))
            {
                m_view.AddReport(r);
            }
        }

        public string DisplayValue
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// Resets the view and state, then fills it with m_updating raised, so the first batch in
        /// the list becomes the selection without being marked changed. The view's Display runs
        /// after the counter drops back, so user ticks are applied. Returns true whenever it
        /// returns; pending changes are cleared and the presenter removed even when loading throws.
        /// </summary>
        public bool Display()
        {
            m_view.AttachPresenter(this);
            try
            {
                m_updating++;
                try
                {
                    m_view.Clear();
                    m_selected = null;
                    m_groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
                    m_view.RequiresSave = false;
                    var reportBatches = m_reportBatchManager.RetrieveList(m_groupId);
                    LoadExportReports();

                    foreach (var batch in reportBatches)
                    {
                        if (m_selected == null)
                            SelectReportBatch(batch);
                        m_view.AddReportBatch(batch);
                    }
                }
                finally
                {
                    m_updating--;
                }
                m_view.Display();
                return true;
            }
            finally
            {
                m_modified.Clear();
                m_view.RemovePresenter();
            }
        }
    }
}

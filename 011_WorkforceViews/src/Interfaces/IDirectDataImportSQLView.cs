using System;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IDirectDataImportSQLView : IDisposable
    {
        
        void AddColumnAlias(string alias);
        void AttachPresenter(DataImportPresenter presenter);
        void ClearColumnAliasList();       
        void Display();
        void RemovePresenter();       
        /// <summary>
        /// Gets/Sets whether the SQL was changed (requires saving)
        /// </summary>
        bool RequiresSave
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets the import SQL
        /// </summary>
        string SQL
        {
            get;
            set;
        }        
    }
}

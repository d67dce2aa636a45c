/*
 * Holds the inputs for an install run and derives from the server address whether it is a sync
 * update.
 */
using Workforce.LorlaTor.Core;
using RENDALOR.Database.Comparator.Core;

namespace Workforce.Views.Presenters
{
    class InstallArgs
    {
        public InstallArgs()
        {
            ServerIP = string.Empty;
            ServerPort = 0;

            Group = new Area();
            Schema = null;
        }

        public string ServerIP { get; set; }
        public int ServerPort { get; set; }
        
        public Area Group { get; set; }
        public RENDALOR.Database.Comparator.Core.Database Schema { get; set; }

        public bool IsNewDatabase { get; set; }
        /// <summary>
        /// True for any non-empty ServerIP, so a fresh instance reports false until an address is
        /// set; ServerPort is not checked.
        /// </summary>
        public bool IsSyncUpdate { get { return (!string.IsNullOrEmpty(this.ServerIP)); } }

        public int TemplateVersion { get; set; }
    }
}

// Stand-in for the Workforce.AuctionHouse client library (the outside shift-auction service): only what 011 calls.
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.AuctionHouse.REST
{
    /// <summary>
    /// A rostered shift offered to other employees through the auction house: the shift (roster
    /// detail, area, site, times), who is told about it, and the SMS settings that the auction
    /// house sends its messages with. Id is the auction house's number for it.
    /// </summary>
    public class Auction
    {
        private List<AuctionRecipient> m_recipients = new List<AuctionRecipient>();

        public int Id { get; set; }
        public Guid RosterDetailId { get; set; }
        public Guid GroupId { get; set; }
        public Area Area { get; set; }
        public Area Site { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        public string ZenGlobalSerialNumber { get; set; }
        public int ZenGlobalSiteNumber { get; set; }
        public string ZenSmsUrl { get; set; }
        public bool IsSmsEnabled { get; set; }
        public int SmsProvider { get; set; }
        public string SmsDomain { get; set; }
        public string SmsUsername { get; set; }
        public string SmsPassword { get; set; }

        public IEnumerable<AuctionRecipient> Recipients
        {
            get { return m_recipients; }
        }

        public void AddRecipient(AuctionRecipient recipient)
        {
            m_recipients.Add(recipient);
        }
    }
}

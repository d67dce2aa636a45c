// Stand-in for the Workforce.AuctionHouse client library (the outside shift-auction service): only what 011 calls.
using System;

namespace Workforce.AuctionHouse.REST
{
    /// <summary>
    /// Someone told about a shift auction: an employee who may take the shift, or the user who
    /// auctions it (the owner), with where and how they can be reached.
    /// </summary>
    public class AuctionRecipient
    {
        public Guid EmployeeId { get; set; }
        public string RecipientName { get; set; }
        public string RecipientAddress { get; set; }
        public string MobileNumber { get; set; }
        public bool IsAuctionOwner { get; set; }
        public bool CanReceiveEmail { get; set; }
        public bool CanReceiveSms { get; set; }
    }
}

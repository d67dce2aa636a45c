/*
 * Stand-in for the client of the auction house, the outside web service that runs shift auctions
 * (it tells the recipients and takes their bids). Neither the service nor its client library is
 * part of this program, so no auction can be opened or closed: both calls fail, and the roster
 * editor shows the error and leaves the shift as it was.
 */
using System;

namespace Workforce.AuctionHouse.REST
{
    public class AuctionRESTManager
    {
        public void CreateAuction(Auction auction)
        {
            throw new NotSupportedException("The auction house service is not available.");
        }

        public void CloseAuction(int auctionId)
        {
            throw new NotSupportedException("The auction house service is not available.");
        }
    }
}

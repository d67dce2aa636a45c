// Stand-in for the Workforce.AuctionHouse client library (the outside shift-auction service): only what 011 calls.
using System;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;

namespace Workforce.AuctionHouse.REST
{
    /// <summary>
    /// Keeps, in table Auction, the auctions that the auction house opened for rostered shifts:
    /// its number for the auction, the shift and its times.
    /// </summary>
    public class AuctionDbManager : BaseDBManager
    {
        public AuctionDbManager()
        {
        }

        public AuctionDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public void Create(Auction auction)
        {
            if (auction == null) throw new ArgumentNullException("auction");

            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                using (DbCommand command = connection.CreateDefaultCommand())
                {
                    command.CommandText = @"INSERT INTO Auction (Id, RosterDetailId, GroupId, AreaId, SiteId, StartTime, EndTime)
                                            VALUES (@Id, @RosterDetailId, @GroupId, @AreaId, @SiteId, @StartTime, @EndTime)";
                    command.CreateParameter("@Id", DbType.Int32, auction.Id);
                    command.CreateParameter("@RosterDetailId", DbType.Guid, auction.RosterDetailId);
                    command.CreateParameter("@GroupId", DbType.Guid, auction.GroupId);
                    command.CreateParameter("@AreaId", DbType.Guid, auction.Area == null ? (object)null : auction.Area.Id);
                    command.CreateParameter("@SiteId", DbType.Guid, auction.Site == null ? (object)null : auction.Site.Id);
                    command.CreateParameter("@StartTime", DbType.DateTime, auction.StartTime);
                    command.CreateParameter("@EndTime", DbType.DateTime, auction.EndTime);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}

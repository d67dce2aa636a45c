/*
 * Auction notification channels, with Email as 0 and SMS as 1.
 */
namespace Workforce.LorlaTor.Core
{
    public enum AuctionNotificationType
    {
        Email = 0,
        SMS = 1,
    }
}

/*
 * Read-only pair of strings giving a market's code and its full name.
 */
namespace MileVio.ADStaticData
{
    public interface IMarketName
    {
        string MarketCode { get; }

        string FullMarketName { get; }
    }
}

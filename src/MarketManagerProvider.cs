/*
 * Supplies the market manager base class with this provider's display name; all other behavior is
 * inherited.
 */
using System;
using WealthLab.DataProviders.MarketManagerService;

internal sealed class MarketManagerProvider : MarketManagerInfo
{
    public MarketManagerProvider()
        : base()
    {}

    #region Abstract methods' implementation
    public override String ProviderName()
    {
        return "RT AlfaDirect";
    }
    
    #endregion Abstract methods' implementation
}

/*
 * Read-only symbol description with market code, symbol code and two full-name forms, comparable
 * for equality with other symbols.
 */
using System;

namespace MileVio.ADStaticData
{
    public interface ISymbolName : IEquatable<ISymbolName>
    {
        string MarketCode { get; }

        string SymbolCode { get; }

        string FullSymbolName { get; }

        string FullSymbolMarketName { get; }
    }
}

using System;
using System.Threading;
using WealthLab;

/// <summary>
/// Holds one pending update: the symbol, its bar scale, the message to report through and an event
/// to signal when it is done.
/// </summary>
internal sealed class DataUpdateState
{
    private ManualResetEvent _event;
    private String _symbol;
    private BarDataScale _scale;
    private IDataUpdateMessage _updateMessage;

    public DataUpdateState() { }
}

/*
 * Bundles a done event, symbol, bar scale and update message in one object. Each SetState overload
 * picks its field by argument type, and each getter returns that field, or the field's default if
 * it was never set.
 */
using System;
using System.Threading;
using WealthLab;

internal sealed class DataUpdateState
{
    private ManualResetEvent _event;
    private String _symbol;
    private BarDataScale _scale;
    private IDataUpdateMessage _updateMessage;

    public DataUpdateState() { }

    public void SetState(ManualResetEvent doneEvent) { _event = doneEvent; }
    public void SetState(String symbol) { _symbol = symbol; }
    public void SetState(BarDataScale scale) { _scale = scale; }
    public void SetState(IDataUpdateMessage updateMessage) { _updateMessage = updateMessage; }

    public ManualResetEvent GetDoneEvent() { return _event; }
    public String GetSymbol() { return _symbol; }
    public BarDataScale GetScale() { return _scale; }
    public IDataUpdateMessage GetUpdateMessage() { return _updateMessage; }
}

/*
 * Three possible outcome values: Success, TimeOut or Error.
 */
namespace MileVio.ADStaticData
{
    public enum GetHistoryState
    {
        Success,
        TimeOut,
        Error
    }
}

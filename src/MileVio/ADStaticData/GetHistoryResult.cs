/*
 * Carries the outcome of one history request: callers create it empty, pass it by ref into
 * GetHistory, then branch on its state and show Message when it is not Success.
 */
namespace MileVio.ADStaticData
{
    public sealed class GetHistoryResult
    {

        GetHistoryState m_getHistoryState;
        string m_message;

        public GetHistoryResult()
        {
        }

        public GetHistoryState GetHistoryState
        {
            get
            {
                return m_getHistoryState;
            }
            set
            {
                m_getHistoryState = value;
            }

        }
        public string Message
        {
            get
            {
                return m_message;
            }
            set
            {
                m_message = value;
            }
        }
    }
}

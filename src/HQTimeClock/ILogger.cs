/*
 * Logging contract: record a severity level with either message text or an exception.
 */
namespace HQTimeClock
{
    public interface ILogger
    {
        void Log(Logger.ELevel inLevel, string inMessage);

        void Log(Logger.ELevel inLevel, System.Exception inErr);
    }
}

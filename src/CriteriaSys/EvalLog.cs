/*
 * Collects an indented text trace of a criteria evaluation, filtered by ELogType. BeginSection
 * writes a heading and indents later lines by three spaces per level until the matching
 * EndSection, so the two calls must pair up. eNone writes nothing through DoLog, eNormal keeps
 * section headings and failed tests, and eDebug also keeps passed tests, errors, warnings and
 * info. The buffer is created on the first write, and Data and ToString return an empty string
 * until then.
 */
using System.Text;

namespace HQ.CriteriaSys
{
    public class EvalLog
    {
        // -----------------------------------------------------------------------------------------------
        public enum ELogType { eNone, eNormal, eDebug };

        public ELogType LogType { get; set; }
        /// <summary>
        /// Error sets this at every log type, even when its message is dropped; Reset does not
        /// clear it.
        /// </summary>
        public bool HasErrors { get; set; }

        // -----------------------------------------------------------------------------------------------
        protected int Level { get; set; }
        /// <summary>
        /// Stays null until the first write, so a log that records nothing allocates no buffer.
        /// </summary>
        protected StringBuilder LogData { get; set; }

        // -----------------------------------------------------------------------------------------------
        public EvalLog(ELogType inLogType)
        {
            LogType = inLogType;
            Level = 0;
        }
        // -----------------------------------------------------------------------------------------------
        public void Reset()
        {
            Level = 0;
            // Empties the text and indentation but keeps LogType and HasErrors.
            if (LogData != null) LogData.Length = 0;
        }
        // -----------------------------------------------------------------------------------------------
        protected void DoLog(string inTag, string inMsg)
        {
            if (LogType == ELogType.eNone) return;
            if (LogData == null) LogData = new StringBuilder();

            // Indents three spaces per open section; a negative Level from an unmatched EndSection
            // gives no indent.
            for (int i = 0; i < Level; i++) LogData.Append("   ");

            // A tag gives a line such as "Info: msg"; a null tag writes the message alone.
            if (inTag != null) LogData.AppendFormat("{0}: ", inTag);
            LogData.AppendLine(inMsg);
        }
        // -----------------------------------------------------------------------------------------------
        public string Data { get { return (LogData == null) ? "" : LogData.ToString(); } }
        // -----------------------------------------------------------------------------------------------
        public override string ToString()
        {
            if (LogData == null) return "";
            return LogData.ToString();
        }
        // -----------------------------------------------------------------------------------------------
        public EvalLog BeginSection(string inName)
        {
            DoLog(null, inName);
            Level++;

            // Returns the same log so that a call can be chained.
            return this;
        }
        // -----------------------------------------------------------------------------------------------
        public void EndSection()
        {
            Level--;
        }
        // -----------------------------------------------------------------------------------------------
        public void Test(string inItem, string inCondition, string inMsg, bool inSuccess)
        {
            // Passes are kept only in debug, and failures at any type except eNone, which DoLog
            // drops. For example, Test("Age", ">= 18", "was 16", false) writes "FAIL - Age: >= 18
            // was 16".
            if (LogType != ELogType.eDebug && inSuccess) return;

            string tmp = string.Format("{3} - {0}: {1}   {2}",
                inItem, inCondition, inMsg, inSuccess ? "PASS" : "FAIL");
            DoLog(null, tmp);
        }
        // -----------------------------------------------------------------------------------------------
        public void Error(string inMsg)
        {
            HasErrors = true;
            if (LogType != ELogType.eDebug) return;
            DoLog("*Err", inMsg);
        }

        public void Warning(string inMsg)
        {
            if (LogType != ELogType.eDebug) return;
            DoLog("Warn", inMsg);
        }

        public void Info(string inMsg)
        {
            if (LogType != ELogType.eDebug) return;
            DoLog("Info", inMsg);
        }
        // -----------------------------------------------------------------------------------------------
        public void Copy(EvalLog inLog)
        {
            // Appends the other log's full text without re-indenting it, whatever this log's
            // LogType.
            if (LogData == null) LogData = new StringBuilder();
            LogData.Append(inLog.ToString());
        }
    }
}

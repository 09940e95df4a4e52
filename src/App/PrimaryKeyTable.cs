namespace HQ.App
{
    /// <summary>
    /// Base of the classes that describe one keyed table's stored codes (App/UsageLog: the codes
    /// of usage_log and searchlog). Its subclasses use no member of it.
    /// </summary>
    internal abstract class PrimaryKeyTable
    {
    }
}

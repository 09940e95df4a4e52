/*
 * Contract for keyed items that track new, changed and deleted status.
 */
namespace HQ
{
    public interface IPKItem
    {
        PrimaryKey Key { get; set; }
        bool New { get; }
        bool Changed { get; set; }
        bool Deleted { get; set; }
    }
}

/*
 * Extends the partial Group class with a localization instance and the columns a group list can
 * sort by, each ascending or descending, plus none.
 */
namespace HQ
{
    public partial class Group
    {
        private protected GroupsLocalization mLocal = new GroupsLocalization();

        public enum ESortColumns
        {
            eGroupId,
            eGroupIdDesc,
            eName,
            eNameDesc,
            eComment,
            eCommentDesc,
            eAddr,
            eAddrDesc,
            eNone
        }
    }
}

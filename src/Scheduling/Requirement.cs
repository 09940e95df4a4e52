/*
 * Turns one joined sch_requirements row into a typed requirement: whichever of the five foreign
 * keys is present decides the kind, and the matching type key and name columns are read for it.
 * Rows come from SchedulingElement.LoadAllRequirements, whose left joins supply AuthName,
 * LicenseTypeKey, SuperLicense and the other aliased columns read here.
 */
using System.Data;

namespace HQ.Scheduling
{
    public class Requirement
    {
        public enum EType
        {
            eLicense=0,
            eAuthorization=1,
            eSkill=2,
            eGroup=3,
            eCriteria=4
        }

        string mName;
        PrimaryKey mReqKey;
        PrimaryKey mReqTypeKey;
        PrimaryKey mSuperReqTypeKey;
        /// <summary>
        /// Left at its default when no foreign key is set, which reads as eLicense because that
        /// member is 0.
        /// </summary>
        EType mReqType;

        public Requirement(DataRow inRow)
        {
            Load(inRow);
        }

        public string Name
        {
            get { return mName; }
        }

        public PrimaryKey ReqKey
        {
            get { return mReqKey; }
        }

        public PrimaryKey ReqTypeKey
        {
            get { return mReqTypeKey; }
        }

        public EType ReqType
        {
            get { return mReqType; }
        }

        public PrimaryKey SuperReqTypeKey
        {
            get { return mSuperReqTypeKey; }
        }

        /// <summary>
        /// Checks the foreign keys in a fixed order and takes the first non-null one, so a row
        /// carrying both an authorization and a license becomes an authorization. If none is set
        /// every field keeps its previous value, null on a fresh object.
        /// </summary>
        public void Load(DataRow inRow)
        {
            if (!inRow.IsNull("FK_Authorizations"))
            {
                mReqKey = new PrimaryKey(inRow, "FK_Authorizations");
                mReqTypeKey = new PrimaryKey(inRow, "AuthTypeKey");
                mReqType = EType.eAuthorization;
                mName = inRow["AuthName"] as string;
            }
            else if (!inRow.IsNull("FK_Licenses"))
            {
                mReqKey = new PrimaryKey(inRow, "FK_Licenses");
                mReqTypeKey = new PrimaryKey(inRow, "LicenseTypeKey");
                mReqType = EType.eLicense;
                mName = inRow["LicenseName"] as string;
                // Only licenses carry a superseding type; SuperReqTypeKey stays null for every
                // other kind, and for a license that has none.
                if (!inRow.IsNull("SuperLicense"))
                {
                    mSuperReqTypeKey = new PrimaryKey(inRow, "SuperLicense");
                }
            }
            else if (!inRow.IsNull("FK_Skills"))
            {
                mReqKey = new PrimaryKey(inRow, "FK_Skills");
                mReqTypeKey = new PrimaryKey(inRow, "SkillTypeKey");
                mReqType = EType.eSkill;
                mName = inRow["SkillName"] as string;
            }
            else if (!inRow.IsNull("FK_Groups"))
            {
                mReqKey = new PrimaryKey(inRow, "FK_Groups");
                mReqTypeKey = new PrimaryKey(inRow, "GroupKey");
                mReqType = EType.eGroup;
                mName = inRow["GroupName"] as string;
            }
            else if (!inRow.IsNull("FK_Criteria"))
            {
                mReqKey = new PrimaryKey(inRow, "FK_Criteria");
                mReqTypeKey = new PrimaryKey(inRow, "CriteriaKey");
                mReqType = EType.eCriteria;
                mName = inRow["CriteriaName"] as string;
            }
        }
    }
}

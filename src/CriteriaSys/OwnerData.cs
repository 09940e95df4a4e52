/*
 * Holds a list of owner-type and key pairs passed into evaluation. Dependencies can then ask for
 * the key that belongs to a given owner type.
 */
using System.Collections.Generic;

namespace HQ.CriteriaSys
{
    public struct SOwnerData
    {
        public PrimaryKey.EOwner Owner { get; set; }
        public PrimaryKey OwnerKey { get; set; }
    }

    public class OwnerData : List<SOwnerData>
    {
        public OwnerData() { }

        public OwnerData(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            Add(inOwner, inOwnerKey);
        }

        public void Add(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            SOwnerData lData = new SOwnerData();
            lData.Owner = inOwner;
            lData.OwnerKey = inOwnerKey;
            Add(lData);
        }

        /// <summary>
        /// Searches the list in order and returns the first pair with that owner, so with
        /// duplicates the earliest added wins; returns null when none match.
        /// </summary>
        public PrimaryKey GetKey(PrimaryKey.EOwner inOwner)
        {
            foreach (SOwnerData lData in this)
            {
                if (lData.Owner == inOwner)
                    return lData.OwnerKey;
            }

            return null;
        }
    }
}

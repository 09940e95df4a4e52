/*
 * Keeps permission bit masks from the acl table for a user, a division or an item as a whole (rows
 * with no user or division, called master here), and answers checks from them. Lookups go level by
 * level: a row for the user wins outright, else the union of the user's divisions, else the master
 * row, else a default the caller passes. Loaded rows live in one shared static list guarded by
 * locking on the list; the Get*CacheEntry methods only search it, the Retrieve*CacheEntry methods
 * query the table, fill it and search again, and SaveCacheEntry and DeleteCacheEntry write both
 * table and list. Init must run before anything that touches mConnMgr, and its timer drops cached
 * entries a minute or more old so later lookups reload them. CreateMap, AddMap, ReduceMap and
 * PruneMap build the named permission choices shown to a user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Timer = System.Threading.Timer;

namespace HQ {
  public class AccessControl {
    /// <summary>
    /// Set only by Init; every Query and NonQuery runs on it and Allow, Deny and PruneMap read
    /// mConnMgr.UserKey from it, so those calls throw NullReferenceException before Init.
    /// </summary>
    private static ConnMgr mConnMgr;
    /// <summary>
    /// Holds user, division and master entries plus marker entries for lookups that found no row;
    /// every search, add and remove locks on this list itself.
    /// </summary>
    private static List<CACLCacheEntry> mCache;
    /// <summary>
    /// First fires 60 s after Init and then every 60 s, calling CleanupCallback; Kill disposes it.
    /// </summary>
    private static Timer mCleanupTimer;

    /// <summary>
    /// Values nest: eView (0x3) contains eList and eEdit (0x7) contains eView, so a check for eEdit
    /// also needs the eList and eView bits.
    /// </summary>
    public enum EACLPerms {
      eNone                       = 0x00000000,
      eList                       = 0x00000001,
      eView                       = eList | 0x00000002,
      eEdit                       = eView | 0x00000004,
      /// <summary>
      /// Turning an item on or off (event triggers); a bit of its own, not implied by eEdit.
      /// </summary>
      eActivate                   = 0x00000008,
      /// <summary>
      /// eFirstUserShift is a shift count, not a flag: 1 &lt;&lt; 10 = 0x400 is eFirstUserPerm, and
      /// eLastUserPerm is 0x04000000 (1 &lt;&lt; 26).
      /// </summary>
      eFirstUserShift             = 10,
      eFirstUserPerm              = (int)1 << (int)eFirstUserShift,
      eLastUserPerm               = (int)0x04000000,
      /// <summary>
      /// Employees: changing pay data (PayrollDetails), the per-owner bit after those of
      /// Employee.EACLPerms (which end at 1 &lt;&lt; 14), with edit rights.
      /// </summary>
      ePayrollW                   = (int)0x00008000 | eEdit,
      /// <summary>
      /// eViewPerms is bit 30 and eSetPerms is bits 31 and 30 together, so holding eSetPerms always
      /// includes eViewPerms.
      /// </summary>
      eViewPerms                  = (int)0x40000000,
      eSetPerms                   = unchecked((int)0xC0000000),
      /// <summary>
      /// The bit eSetPerms adds to eViewPerms: whoever may set permissions may also clear them.
      /// </summary>
      eClearPerms                 = unchecked((int)0x80000000),
      /// <summary>
      /// All 32 bits set, which is -1 as an int; eFullControl and eAdmin share this value, so
      /// switch and equality tests treat the three as one.
      /// </summary>
      eAllPermsMask               = unchecked((int)0xFFFFFFFF),
      eFullControl                = eAllPermsMask,
      eAdmin                      = eAllPermsMask,
      /// <summary>
      /// All bits except 0xC0000000, giving 0x3FFFFFFF: every item and per-owner bit, but no
      /// viewing or setting of permissions.
      /// </summary>
      eUser                       = (int)(eAllPermsMask & ~(eViewPerms | eSetPerms))
    };

    /// <summary>
    /// One choice for display: a permission value and the text shown for it.
    /// </summary>
    public class ACLMap {
      public EACLPerms mPerm;
      public string    mName;
      public ACLMap() { }
    }

    /// <summary>
    /// Each test passes when inPerm shares any bit with the mask, and entries come out in the order
    /// tested. For inPerm == eAllPermsMask (-1) every test passes, giving six entries: Full
    /// Control, view perms, set perms, list, view, edit.
    /// </summary>
    public static List<ACLMap> CreateMap(EACLPerms inPerm, string inItemTerm) {
      List<ACLMap> lMapList = new List<ACLMap>();

      if (inPerm == EACLPerms.eAllPermsMask) { AddMap(lMapList, EACLPerms.eAllPermsMask, inItemTerm); }
      if ((inPerm & EACLPerms.eViewPerms) != 0) { AddMap(lMapList, EACLPerms.eViewPerms, inItemTerm); }
      if ((inPerm & EACLPerms.eSetPerms) != 0) { AddMap(lMapList, EACLPerms.eSetPerms, inItemTerm); }
      if ((inPerm & EACLPerms.eList) != 0) { AddMap(lMapList, EACLPerms.eList, inItemTerm); }
      if ((inPerm & EACLPerms.eView) != 0) { AddMap(lMapList, EACLPerms.eView, inItemTerm); }
      if ((inPerm & EACLPerms.eEdit) != 0) { AddMap(lMapList, EACLPerms.eEdit, inItemTerm); }

      return lMapList;
    }

    /// <summary>
    /// inPerm must be a value AddMap has a case for, or the call throws.
    /// </summary>
    public static List<ACLMap> CreateCustomMap(EACLPerms inPerm, string inName) {
      List<ACLMap> lMapList = new List<ACLMap>();
      AddMap(lMapList, inPerm, inName);
      return lMapList;
    }

    /// <summary>
    /// Only the seven values in the switch are accepted; others, such as eActivate, ePayrollW or
    /// any combination, throw before inList is touched. The list, view and edit names insert
    /// inItemTerm; the rest are fixed.
    /// </summary>
    public static ACLMap AddMap(List<ACLMap> inList, EACLPerms inPerm, string inItemTerm) {
      ACLMap lMap = new ACLMap();
      lMap.mPerm = inPerm;

      switch (inPerm) {
        case EACLPerms.eList:               lMap.mName = string.Format("Show {0} in List", inItemTerm);         break;
        case EACLPerms.eView:               lMap.mName = string.Format("Allow Viewing {0}", inItemTerm);        break;
        case EACLPerms.eEdit:               lMap.mName = string.Format("Allow Editing {0}", inItemTerm);        break;
        case EACLPerms.eSetPerms:           lMap.mName = "Allow Setting Permissions";                           break;
        case EACLPerms.eNone:               lMap.mName = "None";                                                break;
        case EACLPerms.eAllPermsMask:       lMap.mName = "Full Control";                                        break;
        case EACLPerms.eViewPerms:          lMap.mName = "Allow Viewing Permissions";                           break;

        default:
          throw new Exception("Unsupported default perm: " + inPerm.ToString());
      }

      inList.Add(lMap);
      return lMap;
    }

    /// <summary>
    /// Takes any value with a caller-given name, so it covers what AddMap rejects.
    /// </summary>
    public static ACLMap AddCustomMap(List<ACLMap> inList, EACLPerms inPerm, string inName) {
      ACLMap lMap = new ACLMap();
      lMap.mPerm = inPerm;
      lMap.mName = inName;
      inList.Add(lMap);
      return lMap;
    }

    /// <summary>
    /// Keeps, in their order, the entries all of whose bits the user in mConnMgr.UserKey holds on
    /// the item, as resolved by GetPerms with inDefaultPerms as fallback. With held perms eView
    /// (0x3): eList and eView pass, eEdit (0x7) fails.
    /// </summary>
    public static List<ACLMap> PruneMap(List<ACLMap> inList, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inDefaultPerms) {
      EACLPerms lCurrentPerm = GetPerms(mConnMgr.UserKey, inItemKey, inOwner, inDefaultPerms);
      List<ACLMap> lReturnMap = new List<ACLMap>(inList.Count);

      foreach (ACLMap lPerm in inList) {
        if ((lPerm.mPerm & lCurrentPerm) == lPerm.mPerm) {
          lReturnMap.Add(lPerm);
        }
      }

      return lReturnMap;
    }

    /// <summary>
    /// Keeps entries wholly inside inPerms and, along a chain of nested values, only the widest.
    /// Each candidate is compared with the entries kept so far: an equal value is dropped, and a
    /// kept value that is a subset of the candidate is replaced by it. With inPerms = eEdit and
    /// entries eList, eView, eEdit in that order, eView replaces eList and eEdit replaces eView,
    /// leaving only eEdit; a candidate that is a subset of an entry already kept is still added, so
    /// input order matters.
    /// </summary>
    public static List<ACLMap> ReduceMap(List<ACLMap> inList, EACLPerms inPerms) {
      List<ACLMap> lAdd = new List<ACLMap>(inList.Count);

      foreach (ACLMap lPerm in inList) {
        if ((lPerm.mPerm & inPerms) == lPerm.mPerm) {
          bool lWannaAdd = true;

          foreach (ACLMap lAddedPerm in lAdd) {
            if (((lAddedPerm.mPerm & lPerm.mPerm) != 0) && ((lAddedPerm.mPerm | lPerm.mPerm) == lPerm.mPerm)) {
              if (lAddedPerm.mPerm == lPerm.mPerm) {
                lWannaAdd = false;
                break;
              }
              // The break right after changing lAdd ends the inner foreach before its enumerator
              // moves on over the modified list.
              if ((lAddedPerm.mPerm & lPerm.mPerm) == lAddedPerm.mPerm) {
                lAdd.Remove(lAddedPerm);
                lAdd.Add(lPerm);
                lWannaAdd = false;
                break;
              }
            }
          }

          if (lWannaAdd) {
            lAdd.Add(lPerm);
          }
        }
      }

      return lAdd;
    }


    /// <summary>
    /// The tested bits also serve as the default, so when no row exists at any level the check
    /// passes: inTestPerms &amp; inTestPerms == inTestPerms.
    /// </summary>
    public static bool Allow(PrimaryKey.EOwner inOwner, EACLPerms inTestPerms) {
      return ((GetPerms(mConnMgr.UserKey, (PrimaryKey)null, inOwner, inTestPerms) & inTestPerms) == inTestPerms);
    }
    /// <summary>
    /// Same as above for one item; a null inItemKey asks for the owner-wide entries.
    /// </summary>
    public static bool Allow(PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inTestPerms) {
      return ((GetPerms(mConnMgr.UserKey, inItemKey, inOwner, inTestPerms) & inTestPerms) == inTestPerms);
    }

    /// <summary>
    /// Exact negation of Allow, so a check with no rows anywhere denies nothing.
    /// </summary>
    public static bool Deny(PrimaryKey.EOwner inOwner, EACLPerms inTestPerms) {
      return (!Allow(inOwner, inTestPerms));
    }
    public static bool Deny(PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inTestPerms) {
      return (!Allow(inItemKey, inOwner, inTestPerms));
    }


    /// <summary>
    /// The list overload returns one value per key in the same order, or null for an empty list.
    /// </summary>
    public static EACLPerms GetPerms(PrimaryKey inUserKey, PrimaryKey.EOwner inOwner, EACLPerms inDefaultPerms) {
      return (DoGetPerms(inUserKey, (PrimaryKey)null, inOwner, inDefaultPerms));
    }
    public static EACLPerms[] GetPerms(PrimaryKey inUserKey, List<PrimaryKey> inItemKeys, PrimaryKey.EOwner inOwner, EACLPerms inDefaultPerms) {
      return (DoGetPerms(inUserKey, inItemKeys, inOwner, inDefaultPerms));
    }
    public static EACLPerms GetPerms(PrimaryKey inUserKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inDefaultPerms) {
      return (DoGetPerms(inUserKey, inItemKey, inOwner, inDefaultPerms));
    }

    /// <summary>
    /// Like Allow but for any user. Overloads without inDefaultPerms pass when no row exists; with
    /// it, such a check passes only if the default holds every tested bit.
    /// </summary>
    public static bool CheckPerms(PrimaryKey inUserKey, PrimaryKey.EOwner inOwner, EACLPerms inTestPerms) {
      return ((GetPerms(inUserKey, (PrimaryKey)null, inOwner, inTestPerms) & inTestPerms) == inTestPerms);
    }
    public static bool CheckPerms(PrimaryKey inUserKey, PrimaryKey.EOwner inOwner, EACLPerms inTestPerms, EACLPerms inDefaultPerms) {
      return ((GetPerms(inUserKey, (PrimaryKey)null, inOwner, inDefaultPerms) & inTestPerms) == inTestPerms);
    }
    public static bool CheckPerms(PrimaryKey inUserKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inTestPerms) {
      return ((GetPerms(inUserKey, inItemKey, inOwner, inTestPerms) & inTestPerms) == inTestPerms);
    }
    public static bool CheckPerms(PrimaryKey inUserKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inTestPerms, EACLPerms inDefaultPerms) {
      return ((GetPerms(inUserKey, inItemKey, inOwner, inDefaultPerms) & inTestPerms) == inTestPerms);
    }

    /// <summary>
    /// Writes the user's row, creating it when neither cache nor table has one; with no item key it
    /// is the owner-wide row.
    /// </summary>
    public static void SetPerms(PrimaryKey inUserKey, PrimaryKey.EOwner inOwner, EACLPerms inPerms) {
      DoSetPerms(inUserKey, null, inOwner, inPerms);
    }
    public static void SetPerms(PrimaryKey inUserKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inPerms) {
      DoSetPerms(inUserKey, inItemKey, inOwner, inPerms);
    }

    /// <summary>
    /// The same for a division's row.
    /// </summary>
    public static void SetDivPerms(PrimaryKey inDivKey, PrimaryKey.EOwner inOwner, EACLPerms inPerms) {
      DoSetDivPerms(inDivKey, null, inOwner, inPerms);
    }
    public static void SetDivPerms(PrimaryKey inDivKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inPerms) {
      DoSetDivPerms(inDivKey, inItemKey, inOwner, inPerms);
    }

    /// <summary>
    /// Returns the row key after the save, which ClearPerms accepts.
    /// </summary>
    public static PrimaryKey SetMasterPerms(PrimaryKey.EOwner inOwner, EACLPerms inPerms) {
      return (DoSetMasterPerms(null, inOwner, inPerms));
    }
    public static PrimaryKey SetMasterPerms(PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inPerms) {
      return (DoSetMasterPerms(inItemKey, inOwner, inPerms));
    }
    /// <summary>
    /// Removes the master row for the item and owner; does nothing when there is none.
    /// </summary>
    public static void ClearMasterPerms(PrimaryKey inItemKey, PrimaryKey.EOwner inOwner) {
      DoClearMasterPerms(inItemKey, inOwner);
    }
    /// <summary>
    /// Deletes by row key and drops the matching cache entry.
    /// </summary>
    public static void ClearPerms(PrimaryKey inACLKey) {
      DoClearPerms(inACLKey);
    }

    /// <summary>
    /// Replaces the cache with an empty list, so a repeat call drops every cached entry and marker.
    /// </summary>
    public static void Init(ConnMgr inConnMgr) {
      mConnMgr = inConnMgr;
      mCache = new List<CACLCacheEntry>(100);
      mCleanupTimer = new Timer(CleanupCallback, null, 60000, 60000);
    }
    /// <summary>
    /// Stops only the timer: mConnMgr and the cache stay, so lookups still work afterwards without
    /// expiry. Any exception from Dispose is swallowed.
    /// </summary>
    public static void Kill() {
      try {
        if (mCleanupTimer != null) {
          mCleanupTimer.Dispose();
        }
        mCleanupTimer = null;
      } catch { }
    }
    /// <summary>
    /// Runs on a thread-pool thread. Entries whose mLoadTime is a minute or more old are removed,
    /// markers included, so the next lookup queries again; as it runs every 60 s an entry lives
    /// between one and two minutes unless Update resets its time.
    /// </summary>
    private static void CleanupCallback(object o) {
      List<CACLCacheEntry> lDeadEntries = null;
      DateTime lDeathTime = DateTime.Now.AddMinutes(-1);

      lock (mCache) {
        if (mCache.Count == 0) {
          return;
        }

        // Dead entries are gathered first and removed in a second loop, because removing from a
        // List inside its own foreach throws.
        foreach (CACLCacheEntry lCacheEntry in mCache) {
          if (lCacheEntry.mLoadTime <= lDeathTime) {
            if (lDeadEntries == null) {
              lDeadEntries = new List<CACLCacheEntry>();
            }
            lDeadEntries.Add(lCacheEntry);
          }
        }

        if (lDeadEntries == null) {
          return;
        }

        foreach (CACLCacheEntry lDead in lDeadEntries) {
          mCache.Remove(lDead);
        }
      }
    }


    /// <summary>
    /// Fills every slot with inDefaultPerms, then lets each level decide the slots no higher level
    /// decided. Unlike the single-key path, the division level keeps the numerically largest value
    /// among the user's divisions instead of ORing them.
    /// </summary>
    private static EACLPerms[] DoGetPerms(PrimaryKey inUserKey, List<PrimaryKey> inItemKeys, PrimaryKey.EOwner inOwner, EACLPerms inDefaultPerms) {
      // An empty key list returns null rather than an empty array.
      if (inItemKeys.Count == 0) {
        return null;
      }

      // lDataPopulated marks slots already decided, so lower levels leave them alone.
      EACLPerms[] lPerms = new EACLPerms[inItemKeys.Count];
      bool[] lDataPopulated = new bool[inItemKeys.Count];
      CACLCacheEntry lCacheEntry;
      int lTotalPopulated = 0;


      for (int lIndex = 0; lIndex < inItemKeys.Count; lIndex++) {
        lPerms[lIndex] = inDefaultPerms;
      }

      //  Check for user perms
      lCacheEntry = RetrieveCacheEntry(inUserKey, inItemKeys[0], inOwner);
      // RetrieveCacheEntry just above loads every row of this user and owner into the cache,
      // whatever the item, so the cache-only lookups in this loop see them; its return value is
      // overwritten.
      lTotalPopulated = 0;
      for (int lIndex = 0; lIndex < inItemKeys.Count; lIndex++) {
        lCacheEntry = GetCacheEntry(inUserKey, inItemKeys[lIndex], inOwner);

        if (lCacheEntry != null) {
          lPerms[lIndex] = lCacheEntry.mPerms;
          lDataPopulated[lIndex] = true;
          lTotalPopulated++;
        }
      }

      // Every key has a user row, so no division or master query runs.
      if (lTotalPopulated == inItemKeys.Count) {
        return lPerms;
      }


      //  Check for div perms
      List<PrimaryKey> lDivKeys = mConnMgr.GetAllDivisionsForUser(inUserKey);

      if (lDivKeys != null) {
        bool[] lGotOne = new bool[inItemKeys.Count];

        // RetrieveDivCacheEntry for the first key loads all rows of this division and owner, and
        // leaves a marker when the first key has none.
        foreach (PrimaryKey lDivKey in lDivKeys) {
          lCacheEntry = RetrieveDivCacheEntry(lDivKey, inItemKeys[0], inOwner);

          for (int lIndex = 0; lIndex < inItemKeys.Count; lIndex++) {
            if (!lDataPopulated[lIndex]) {
              lCacheEntry = GetDivCacheEntry(lDivKey, inItemKeys[lIndex], inOwner);

              // Markers stand for a lookup that found no row, so they neither count as found nor
              // change the value.
              if ((lCacheEntry != null) && !lCacheEntry.mFlag_DoNotQuery) {
                // Compares the underlying int values: with eView (3) from one division and eEdit
                // (7) from another, the slot ends with eEdit.
                if (!lGotOne[lIndex] || (lGotOne[lIndex] && (lPerms[lIndex] < lCacheEntry.mPerms))) {
                  lPerms[lIndex] = lCacheEntry.mPerms;
                }
                lGotOne[lIndex] = true;
              }
            }
          }
        }

        // Slots are marked only after all divisions ran, so every division competes for each slot.
        for (int lIndex = 0; lIndex < inItemKeys.Count; lIndex++) {
          if (lGotOne[lIndex]) {
            lDataPopulated[lIndex] = true;
            lTotalPopulated++;
          }
        }

        if (lTotalPopulated == inItemKeys.Count) {
          return lPerms;
        }
      }


      //  Check for master perms
      lCacheEntry = RetrieveMasterCacheEntry(inItemKeys[0], inOwner);
      // RetrieveMasterCacheEntry just above filters by ItemKey, so it loads master rows of the
      // first key only; for other keys this loop finds only master entries already cached. Slots
      // still undecided keep inDefaultPerms.
      for (int lIndex = 0; lIndex < inItemKeys.Count; lIndex++) {

        if (!lDataPopulated[lIndex]) {
          lCacheEntry = GetMasterCacheEntry(inItemKeys[lIndex], inOwner);

          if ((lCacheEntry != null) && !lCacheEntry.mFlag_DoNotQuery) {
            lPerms[lIndex] = lCacheEntry.mPerms;
            lDataPopulated[lIndex] = true;
            lTotalPopulated++;
          }
        }
      }



      return lPerms;
    }

    /// <summary>
    /// The first level that has an entry decides alone; levels are never merged. A user row of
    /// eList beats a division row of eEdit, and a user row of eNone still denies everything.
    /// </summary>
    private static EACLPerms DoGetPerms(PrimaryKey inUserKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inDefaultPerms) {
      bool lFound = false;

      //  Check for user perms
      EACLPerms lPerms = DoGetUserPerms(inUserKey, inItemKey, inOwner, out lFound);
      if (lFound) {
        return lPerms;
      }

      //  Check for div perms
      lPerms = DoGetDivPerms(inUserKey, inItemKey, inOwner, out lFound);
      if (lFound) {
        return lPerms;
      }

      //  Check for master perms
      lPerms = DoGetMasterPerms(inItemKey, inOwner, out lFound);
      if (lFound) {
        return lPerms;
      }


      return inDefaultPerms;
    }


    /// <summary>
    /// Cache first, then the table. A user lookup with no row leaves no marker, so every such check
    /// queries again.
    /// </summary>
    private static EACLPerms DoGetUserPerms(PrimaryKey inUserKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, out bool outFound) {
      CACLCacheEntry lCacheEntry = GetCacheEntry(inUserKey, inItemKey, inOwner);
      if (lCacheEntry == null) {
        lCacheEntry = RetrieveCacheEntry(inUserKey, inItemKey, inOwner);
      }

      if (lCacheEntry != null) {
        outFound = true;
        return lCacheEntry.mPerms;
      }

      outFound = false;
      return EACLPerms.eNone;
    }

    /// <summary>
    /// ORs the values of all the user's divisions: eList (0x1) from one and eActivate (0x8) from
    /// another gives 0x9. Found only when at least one division has a real row.
    /// </summary>
    private static EACLPerms DoGetDivPerms(PrimaryKey inUserKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, out bool outFound) {
      //  Check for div perms
      List<PrimaryKey> lDivKeys = mConnMgr.GetAllDivisionsForUser(inUserKey);

      if (lDivKeys == null) {
        outFound = false;
        return EACLPerms.eNone;
      }

      EACLPerms lPerms = EACLPerms.eNone;
      bool lGotOne = false;

      CACLCacheEntry lCacheEntry;
      foreach (PrimaryKey lDivKey in lDivKeys) {
        // A cached marker is treated as no row and does not trigger a query; the timer's cleanup
        // is what lets the division be queried again.
        lCacheEntry = GetDivCacheEntry(lDivKey, inItemKey, inOwner);
        if (lCacheEntry == null) {
          lCacheEntry = RetrieveDivCacheEntry(lDivKey, inItemKey, inOwner);
        }
        else if (lCacheEntry.mFlag_DoNotQuery) {
          lCacheEntry = null;
        }

        if (lCacheEntry != null) {
          lPerms |= lCacheEntry.mPerms;
          lGotOne = true;
        }
      }

      if (lGotOne) {
        outFound = true;
        return lPerms;
      }

      outFound = false;
      return EACLPerms.eNone;
    }

    /// <summary>
    /// Same marker handling as divisions: a cached marker means no row without querying.
    /// </summary>
    private static EACLPerms DoGetMasterPerms(PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, out bool outFound) {
      CACLCacheEntry lCacheEntry = GetMasterCacheEntry(inItemKey, inOwner);

      if (lCacheEntry == null) {
        lCacheEntry = RetrieveMasterCacheEntry(inItemKey, inOwner);
      }
      else if (lCacheEntry.mFlag_DoNotQuery) {
        lCacheEntry = null;
      }

      if (lCacheEntry != null) {
        outFound = true;
        return lCacheEntry.mPerms;
      }

      outFound = false;
      return EACLPerms.eNone;
    }

    /// <summary>
    /// When no entry is cached or stored, a new one with no row key is added to the cache, which
    /// makes SaveCacheEntry insert rather than update.
    /// </summary>
    private static void DoSetPerms(PrimaryKey inUserKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inPerms) {
      CACLCacheEntry lCacheEntry = GetCacheEntry(inUserKey, inItemKey, inOwner);
      if (lCacheEntry == null) {
        lCacheEntry = RetrieveCacheEntry(inUserKey, inItemKey, inOwner);
      }
      if (lCacheEntry == null) {
        lCacheEntry = CreateCacheEntry(inUserKey, null, inItemKey, inOwner, inPerms);
      }

      lCacheEntry.mPerms = inPerms;
      SaveCacheEntry(lCacheEntry);
    }

    /// <summary>
    /// A marker found in the cache is reused: the save gives it a row and clears its flag.
    /// </summary>
    private static void DoSetDivPerms(PrimaryKey inDivKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inPerms) {
      CACLCacheEntry lCacheEntry = GetDivCacheEntry(inDivKey, inItemKey, inOwner);
      if (lCacheEntry == null) {
        lCacheEntry = RetrieveDivCacheEntry(inDivKey, inItemKey, inOwner);
      }
      if (lCacheEntry == null) {
        lCacheEntry = CreateCacheEntry(null, inDivKey, inItemKey, inOwner, inPerms);
      }

      lCacheEntry.mPerms = inPerms;
      SaveCacheEntry(lCacheEntry);
    }

    /// <summary>
    /// Same find-or-create order as DoSetPerms, for the row with no user or division.
    /// </summary>
    private static PrimaryKey DoSetMasterPerms(PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inPerms) {
      CACLCacheEntry lCacheEntry = GetMasterCacheEntry(inItemKey, inOwner);
      if (lCacheEntry == null) {
        lCacheEntry = RetrieveMasterCacheEntry(inItemKey, inOwner);
      }
      if (lCacheEntry == null) {
        lCacheEntry = CreateCacheEntry(null, null, inItemKey, inOwner, inPerms);
      }

      lCacheEntry.mPerms = inPerms;
      SaveCacheEntry(lCacheEntry);

      return lCacheEntry.mACLKey;
    }

    /// <summary>
    /// DeleteCacheEntry skips the DELETE for an entry with no row key, so a marker is only dropped
    /// from the cache.
    /// </summary>
    private static void DoClearMasterPerms(PrimaryKey inItemKey, PrimaryKey.EOwner inOwner) {
      CACLCacheEntry lCacheEntry = GetMasterCacheEntry(inItemKey, inOwner);
      if (lCacheEntry == null) {
        lCacheEntry = RetrieveMasterCacheEntry(inItemKey, inOwner);
      }
      if (lCacheEntry == null) {
        return;
      }

      DeleteCacheEntry(lCacheEntry);
      return;
    }


    /// <summary>
    /// One acl row or one marker. Which key is set gives the level: mUserKey for a user row,
    /// mDivKey for a division row, neither for a master row. A null mACLKey means the entry has no
    /// row yet.
    /// </summary>
    private class CACLCacheEntry {
      public PrimaryKey mACLKey;

      public DateTime mLoadTime;
      /// <summary>
      /// Set by CreateDummyCacheEntry when a division or master lookup found no row; SaveCacheEntry
      /// clears it.
      /// </summary>
      public bool mFlag_DoNotQuery;

      public PrimaryKey mUserKey;
      public PrimaryKey mDivKey;
      public PrimaryKey mItemKey;
      public PrimaryKey.EOwner mOwner;
      public EACLPerms mPerms;

      public CACLCacheEntry() {
        Update();
      }
      /// <summary>
      /// Called when a row is reloaded, so a refreshed entry gets another minute before the timer
      /// drops it.
      /// </summary>
      public void Update() {
        mLoadTime = System.DateTime.Now;
      }
    }

    /// <summary>
    /// Returns the first entry with this row key.
    /// </summary>
    private static CACLCacheEntry GetCacheEntry(PrimaryKey inACLKey) {
      if (mCache == null) { return (null); }

      lock (mCache) {
        foreach (CACLCacheEntry lEntry in mCache) {
          if (lEntry.mACLKey == inACLKey) {
            return (lEntry);
          }
        }
      }

      return (null);
    }

    /// <summary>
    /// Returns the first match; markers are not skipped, but user lookups never create them.
    /// </summary>
    private static CACLCacheEntry GetCacheEntry(PrimaryKey inUserKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner) {
      if (mCache == null) { return (null); }

      lock (mCache) {
        foreach (CACLCacheEntry lEntry in mCache) {
          if ((lEntry.mOwner != inOwner) || (lEntry.mItemKey != inItemKey) || (lEntry.mUserKey != inUserKey)) {
            continue;
          }
          return (lEntry);
        }
      }

      return (null);
    }

    /// <summary>
    /// May return a marker; callers test mFlag_DoNotQuery.
    /// </summary>
    private static CACLCacheEntry GetDivCacheEntry(PrimaryKey inDivKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner) {
      if (mCache == null) { return (null); }

      lock (mCache) {
        foreach (CACLCacheEntry lEntry in mCache) {
          if ((lEntry.mOwner != inOwner) || (lEntry.mItemKey != inItemKey) || (lEntry.mDivKey != inDivKey)) {
            continue;
          }
          return (lEntry);
        }
      }

      return (null);
    }

    /// <summary>
    /// A master entry is one with neither a user nor a division key.
    /// </summary>
    private static CACLCacheEntry GetMasterCacheEntry(PrimaryKey inItemKey, PrimaryKey.EOwner inOwner) {
      if (mCache == null) { return (null); }

      lock (mCache) {
        foreach (CACLCacheEntry lEntry in mCache) {
          if ((lEntry.mOwner != inOwner) || (lEntry.mItemKey != inItemKey) || (lEntry.mUserKey != null) || (lEntry.mDivKey != null)) {
            continue;
          }
          return (lEntry);
        }
      }

      return (null);
    }


    /// <summary>
    /// Loads every row of the user and owner, whatever the item, adding unknown rows to the cache
    /// and refreshing known ones by row key, then answers from the cache. Returns null when the
    /// requested item has no row, without leaving a marker.
    /// </summary>
    private static CACLCacheEntry RetrieveCacheEntry(PrimaryKey inUserKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner) {
      string SQL = "SELECT PK_Index, ItemKey, Perms " +
                   "FROM acl " +
                   "WHERE FK_Users=@FK_Users AND Owner=@Owner";

      Query lQuery = new Query(mConnMgr, SQL, "acl", false);
      lQuery.AddInputParameter("@FK_Users", inUserKey);
      lQuery.AddInputParameter("@Owner", (int)inOwner);

      DataTable lQueryTable = lQuery.Run();
      lQuery.Close();

      foreach (DataRow lRow in lQueryTable.Rows) {
        PrimaryKey lPK = new PrimaryKey(lRow, PrimaryKey.EOwner.eUnknown);

        CACLCacheEntry lCacheEntry = GetCacheEntry(lPK);

        if (lCacheEntry == null) {
          if (lRow.IsNull("ItemKey")) {
            // A null ItemKey column gives an owner-wide entry. Perms must come back as a 64-bit
            // value for the unbox; the unchecked narrowing to the enum keeps the low 32 bits, so a
            // stored 4294967295 becomes eAllPermsMask (-1).
            lCacheEntry = CreateCacheEntry(inUserKey, null, null, inOwner, (EACLPerms)(long)lRow["Perms"]);
          } else {
            lCacheEntry = CreateCacheEntry(inUserKey, null, new PrimaryKey(lRow, "ItemKey", PrimaryKey.EOwner.eUnknown), inOwner, (EACLPerms)(long)lRow["Perms"]);
          }

          // CreateCacheEntry leaves the row key null; setting it makes later saves update this row
          // instead of inserting.
          lCacheEntry.mACLKey = lPK;
        }
        else {
          // A known row only gets its perms and load time refreshed.
          lCacheEntry.mPerms = (EACLPerms)(long)lRow["Perms"];
          lCacheEntry.Update();
        }
      }

      return (GetCacheEntry(inUserKey, inItemKey, inOwner));
    }

    /// <summary>
    /// Loads every row of the division and owner like RetrieveCacheEntry. When the requested item
    /// has no row a marker is added, but the lookup made before it is returned, so the caller gets
    /// null now and later Get calls get the marker.
    /// </summary>
    private static CACLCacheEntry RetrieveDivCacheEntry(PrimaryKey inDivKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner) {
      string SQL = "SELECT PK_Index, ItemKey, Perms " +
                   "FROM acl " +
                   "WHERE FK_Divisions=@FK_Divisions AND Owner=@Owner";

      Query lQuery = new Query(mConnMgr, SQL, "acl", false);
      lQuery.AddInputParameter("@FK_Divisions", inDivKey);
      lQuery.AddInputParameter("@Owner", (int)inOwner);

      DataTable lQueryTable = lQuery.Run();
      lQuery.Close();

      foreach (DataRow lRow in lQueryTable.Rows) {
        PrimaryKey lPK = new PrimaryKey(lRow, PrimaryKey.EOwner.eUnknown);

        CACLCacheEntry lCacheEntry = GetCacheEntry(lPK);
        if (lCacheEntry == null) {
          lCacheEntry = CreateCacheEntry(null, inDivKey, new PrimaryKey(lRow, "ItemKey", PrimaryKey.EOwner.eUnknown), inOwner, (EACLPerms)(long)lRow["Perms"]);
          lCacheEntry.mACLKey = lPK;
        }
        else {
          lCacheEntry.mPerms = (EACLPerms)(long)lRow["Perms"];
          lCacheEntry.Update();
        }
      }

      CACLCacheEntry lNewEntry = GetDivCacheEntry(inDivKey, inItemKey, inOwner);
      if (lNewEntry == null) {
        CreateDummyCacheEntry(null, inDivKey, inItemKey, inOwner);
      }

      return lNewEntry;
    }

    /// <summary>
    /// Only rows for this item with no user are loaded; as with divisions, a marker is added and
    /// null returned when there is none.
    /// </summary>
    private static CACLCacheEntry RetrieveMasterCacheEntry(PrimaryKey inItemKey, PrimaryKey.EOwner inOwner) {
      string SQL = "SELECT PK_Index, ItemKey, Perms " +
                   "FROM acl " +
                   "WHERE FK_Users IS NULL AND ItemKey=@ItemKey AND Owner=@Owner";

      Query lQuery = new Query(mConnMgr, SQL, "acl", false);
      lQuery.AddInputParameter("@ItemKey", inItemKey);
      lQuery.AddInputParameter("@Owner", (int)inOwner);

      DataTable lQueryTable = lQuery.Run();
      lQuery.Close();


      foreach (DataRow lRow in lQueryTable.Rows) {
        PrimaryKey lPK = new PrimaryKey(lRow, PrimaryKey.EOwner.eUnknown);

        CACLCacheEntry lCacheEntry = GetCacheEntry(lPK);

        if (lCacheEntry == null) {
          lCacheEntry = CreateCacheEntry(null, null, new PrimaryKey(lRow, "ItemKey", PrimaryKey.EOwner.eUnknown), inOwner, (EACLPerms)(long)lRow["Perms"]);
          lCacheEntry.mACLKey = lPK;
        }
        else {
          lCacheEntry.mPerms = (EACLPerms)(long)lRow["Perms"];
          lCacheEntry.Update();
        }
      }

      CACLCacheEntry lNewEntry = GetMasterCacheEntry(inItemKey, inOwner);
      if (lNewEntry == null) {
        CreateDummyCacheEntry(null, null, inItemKey, inOwner);
      }

      return lNewEntry;
    }

    /// <summary>
    /// The constructor stamps the load time; mACLKey stays null until a save or a loader sets it.
    /// Creates the list when Init has not run.
    /// </summary>
    private static CACLCacheEntry CreateCacheEntry(PrimaryKey inUserKey, PrimaryKey inDivKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, EACLPerms inPerms) {
      CACLCacheEntry lCacheEntry = new CACLCacheEntry();
      lCacheEntry.mACLKey = null;
      lCacheEntry.mUserKey = inUserKey;
      lCacheEntry.mDivKey = inDivKey;
      lCacheEntry.mItemKey = inItemKey;
      lCacheEntry.mOwner = inOwner;
      lCacheEntry.mPerms = inPerms;

      if (mCache == null) {
        mCache = new List<CACLCacheEntry>();
      }

      lock (mCache) {
        mCache.Add(lCacheEntry);
      }

      return (lCacheEntry);
    }

    /// <summary>
    /// A marker holds eNone with the flag set, so lookups skip it instead of querying again.
    /// </summary>
    private static CACLCacheEntry CreateDummyCacheEntry(PrimaryKey inUserKey, PrimaryKey inDivKey, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner) {
      CACLCacheEntry lCacheEntry = CreateCacheEntry(inUserKey, inDivKey, inItemKey, inOwner, EACLPerms.eNone);
      lCacheEntry.mFlag_DoNotQuery = true;

      return lCacheEntry;
    }

    /// <summary>
    /// Inserts when the entry has no row key and updates that row otherwise, with the same SET list
    /// either way.
    /// </summary>
    private static void SaveCacheEntry(CACLCacheEntry inCacheEntry) {
      // Passed as uint so the high bits stay positive: eSetPerms (int -1073741824) goes out as
      // 3221225472 and reads back through the long cast as the same flags.
      uint lPerm = (uint)inCacheEntry.mPerms;
      string SQL = (inCacheEntry.mACLKey == null) ? "INSERT " : "UPDATE ";

      SQL += " acl SET FK_Users=@FK_Users, FK_Divisions=@FK_Divisions, Owner=@Owner, ItemKey=@ItemKey, Perms=@Perms";

      if (inCacheEntry.mACLKey != null) {
        SQL += " WHERE " + PrimaryKey.WhereClause;
      }

      NonQuery lNonQuery = new NonQuery(mConnMgr, SQL);
      if (inCacheEntry.mACLKey != null) {
        inCacheEntry.mACLKey.AddWhereParms(lNonQuery);
      }
      lNonQuery.AddInputParameter("@FK_Users", inCacheEntry.mUserKey);
      lNonQuery.AddInputParameter("@FK_Divisions", inCacheEntry.mDivKey);
      lNonQuery.AddInputParameter("@Owner", (int)inCacheEntry.mOwner);
      lNonQuery.AddInputParameter("@ItemKey", inCacheEntry.mItemKey);
      lNonQuery.AddInputParameter("@Perms", lPerm);
      // The key Run returns is kept, so the next save of this entry picks UPDATE.
      inCacheEntry.mACLKey = lNonQuery.Run(inCacheEntry.mACLKey);
      lNonQuery.Close();
      // A saved entry has its row now, also when it was the marker of a lookup that found none.
      inCacheEntry.mFlag_DoNotQuery = false;
    }

    /// <summary>
    /// Deletes the row only when the entry has one, then drops the entry from the cache; null is
    /// ignored.
    /// </summary>
    private static void DeleteCacheEntry(CACLCacheEntry inCacheEntry) {
      if (inCacheEntry == null) {
        return;
      }

      if (inCacheEntry.mACLKey != null) {
        string SQL = "DELETE FROM acl WHERE " + PrimaryKey.WhereClause;
        NonQuery lNonQuery = new NonQuery(mConnMgr, SQL);
        inCacheEntry.mACLKey.AddWhereParms(lNonQuery);
        lNonQuery.Run();
        lNonQuery.Close();
      }

      if (mCache != null) {
        lock (mCache) {
          mCache.Remove(inCacheEntry);
        }
      }
    }


    /// <summary>
    /// The DELETE runs before mCache is checked, so the row goes even with no cache. Returning
    /// right after Remove ends the foreach before it enumerates the changed list.
    /// </summary>
    private static void DoClearPerms(PrimaryKey inACLKey) {
      string SQL = "DELETE FROM acl WHERE " + PrimaryKey.WhereClause;

      NonQuery lNonQuery = new NonQuery(mConnMgr, SQL);
      inACLKey.AddWhereParms(lNonQuery);
      lNonQuery.Run();
      lNonQuery.Close();

      if (mCache == null) { return; }

      lock (mCache) {
        foreach (CACLCacheEntry lEntry in mCache) {
          if (lEntry.mACLKey != inACLKey) {
            continue;
          }

          mCache.Remove(lEntry);

          return;
        }
      }
    }
  }
}

/*
 * Holds the choice tree behind one checkout panel: a UniformType owns UniformColor groups, and
 * each group owns UniformSize entries. Each entry carries an equipment key, labels, a default
 * quantity and a default-selection flag. The checkout form fills the tree by calling
 * UniformType.Add once per equipment row.
 */
using System.Collections;

namespace HQ
{
	// ====================================================================================
	public class UniformSize
	{
		/// <summary>
		/// Short text shown in the size menu through ToString.
		/// </summary>
		private string mDescr;
		private PrimaryKey mKey;
		/// <summary>
		/// Returned by the panel's SelectedDescr and used by the checkout form as history and event
		/// text.
		/// </summary>
		private string mFullDescr;
		/// <summary>
		/// Quantity the panel fills in for this entry; 0 leaves the box empty.
		/// </summary>
		private int mDefaultCheckout;
		private bool mDefSel;
	
		public UniformSize(PrimaryKey inKey, string inDescr, string inFullDescr, int inDefaultCheckout, bool inDefSel) 
		{ 
			mDescr = inDescr; 
			mKey = inKey;
			mFullDescr = inFullDescr;
			mDefaultCheckout = inDefaultCheckout;
			mDefSel = inDefSel;
		}

		public override string ToString() { return mDescr; }

		public string Descr { get { return mDescr; } }
		public string FullDescr { get { return mFullDescr; } }
		public PrimaryKey Key { get { return mKey; } }
		public int DefaultCheckout { get { return mDefaultCheckout; } }
		public bool DefaultSelection { get { return mDefSel; } }
	}

	// ====================================================================================
	public class UniformColor
	{
		private string mDescr;
		private ArrayList mSizes = new ArrayList();
	
		public UniformColor(string inDescr) { mDescr = inDescr; }
		public override string ToString() { return mDescr; }

		public string Descr { get { return mDescr; } }
		public ArrayList Sizes { get { return mSizes; } }

		/// <summary>
		/// Appends without checking for duplicates, so sizes keep the order they were added in.
		/// </summary>
		public void Add(PrimaryKey inKey, string inSize, string inFullDescr, int inDefaultCheckout, bool inDefSel)
		{
			UniformSize us = new UniformSize(inKey, inSize, inFullDescr, inDefaultCheckout, inDefSel);
			mSizes.Add(us);
		}
	}

	// ====================================================================================
	public class UniformType
	{
		private string mDescr;
		private ArrayList mColors = new ArrayList();
	
		public UniformType(string inDescr) { mDescr = inDescr; }
		public override string ToString() { return mDescr; }

		public string Descr { get { return mDescr; } }
		public ArrayList Colors { get { return mColors; } }

		/// <summary>
		/// Adds the entry to the color group whose name matches exactly and case-sensitively. If
		/// none matches, a new group is appended first, so groups keep first-seen order.
		/// </summary>
		public void Add(PrimaryKey inKey, string inColor, string inSize, string inFullDescr, int inDefaultCheckout, bool inDefSel)
		{
			foreach (UniformColor uc in mColors)
			{
				if (uc.Descr == inColor)
				{
					uc.Add(inKey, inSize, inFullDescr, inDefaultCheckout, inDefSel);
					return;
				}
			}
			UniformColor color = new UniformColor(inColor);
			mColors.Add(color);
			color.Add(inKey, inSize, inFullDescr, inDefaultCheckout, inDefSel);
		}
	}
}

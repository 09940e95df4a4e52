/*
 * Holds a current value and an alternative value. UseCurValue chooses which one Value returns, and
 * CurValueChanged records that CurValue was assigned after construction.
 */
namespace HQ
{
	public class ValueTag
	{
		protected bool			mUseCurValue;
		protected bool			mCurValueChanged;
		protected object		mCurValue;
		protected object		mAltValue;
		//**********************************************************************
		public ValueTag(object inCurValue, object inAltValue)
		{
			// Examples: (null, 5) returns 5 from Value, (3, 5) returns 3, and (null, null) uses
			// the current value, so Value is null.
			mUseCurValue = (inCurValue != null) || (inAltValue == null);
			mCurValue = inCurValue;
			mAltValue = inAltValue;
		}
		//**********************************************************************
		public bool UseCurValue
		{
			get { return mUseCurValue; }
			set { mUseCurValue = value; }
		}
		//**********************************************************************
		public bool CurValueChanged
		{
			get { return mCurValueChanged; }
			set { mCurValueChanged = value; }
		}
		//**********************************************************************
		public object Value
		{
			get 
			{
				if (!mUseCurValue)
					return mAltValue;
				else
					return mCurValue; 
			}
		}
		//**********************************************************************
		public object CurValue
		{
			get { return mCurValue; }
			// The flag is set on every assignment, even of an equal value, and only an explicit
			// set of CurValueChanged clears it. Assigning CurValue does not change UseCurValue, so
			// a tag built with a null current value still returns the alternative.
			set { mCurValue = value; mCurValueChanged = true; }
		}
		//**********************************************************************
		public object AltValue
		{
			get { return mAltValue; }
		}
		//**********************************************************************
	} // end ValueTag
}

/*
 * A typed form of ValueTag: it keeps the base constructor and flags, and hides Value, CurValue and
 * AltValue with versions cast to T.
 */
namespace HQ
{
	public class ValueTag<T> : ValueTag
	{
		//**********************************************************************
		public ValueTag(T inCurValue, T inAltValue) :
				base(inCurValue, inAltValue) {}
		//**********************************************************************
		public new T Value
		{
			get { return (T)base.Value; }
		}
		//**********************************************************************
		public new T CurValue
		{
			get { return (T)base.CurValue; }
			// Writes the base fields directly, so it marks the change just as the base setter
			// does.
			set { mCurValue = value; mCurValueChanged = true; }
		}
		//**********************************************************************
		public new T AltValue
		{
			get { return (T)base.AltValue; }
		}
		//**********************************************************************
	} // end ValueTagT
}

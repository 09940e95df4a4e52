/*
 * Adapts the HQTimeClock ILogger interface onto an application Logger, translating levels and
 * forwarding both messages and exceptions. A null logger makes both Log methods do nothing.
 */
using System;

namespace HQ.App
{
	public class TimeClockLogger : HQTimeClock.ILogger
	{
		//---------------------------------------------------------------------
		#region Constructor
		//---------------------------------------------------------------------
		public TimeClockLogger(Logger inLogger)
		{
			mLogger=inLogger;
		}
		//---------------------------------------------------------------------
		#endregion
		//---------------------------------------------------------------------

		protected Logger mLogger;
		/// <summary>
		/// Maps eInfo to eGeneral and eCritical to eFatal; the other listed levels keep their
		/// names, and any unlisted value maps to eNone.
		/// </summary>
		public Logger.ELogLevel MapLogLevel(HQTimeClock.Logger.ELevel inLevel)
		{
			switch(inLevel)
			{
				case HQTimeClock.Logger.ELevel.eDebug:return Logger.ELogLevel.eDebug;
				case HQTimeClock.Logger.ELevel.eInfo:return Logger.ELogLevel.eGeneral;
				case HQTimeClock.Logger.ELevel.eWarning:return Logger.ELogLevel.eWarning;
				case HQTimeClock.Logger.ELevel.eError:return Logger.ELogLevel.eError;
				case HQTimeClock.Logger.ELevel.eCritical:return Logger.ELogLevel.eFatal;
			}
			return Logger.ELogLevel.eNone;
		}
		void HQTimeClock.ILogger.Log(HQTimeClock.Logger.ELevel inLevel,string inMessage)
		{
			if(mLogger!=null)
				mLogger.Log(MapLogLevel(inLevel),inMessage,null);
		}
		void HQTimeClock.ILogger.Log(HQTimeClock.Logger.ELevel inLevel,Exception inErr)
		{
			// Exceptions are logged with the fixed text "Timeclock Exception" and no context.
			if(mLogger!=null)
				mLogger.Log(MapLogLevel(inLevel),inErr,"Timeclock Exception",null);
		}
	}
}

/*
 * Declares the EDocOptions flags enum, where Mandatory is the only bit and values combine with
 * bitwise OR.
 */
#nullable enable
using System;
using System.Xml.Serialization;

namespace HQ
{
	public class DocSupport
	{
		public DocSupport() { }
		#region Support for HQ. Do not use for simple documents community (non-Office developers)

		[Flags]
		public enum EDocOptions
		{
			None          = 0,
			Mandatory     = 0x00000001,
		};
		#endregion
	}
}

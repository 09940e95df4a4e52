/*
 * A point of interest for mapping: an address key, a name, latitude and longitude, and a style
 * naming the kind of address it belongs to.
 */
using System.Collections.Generic;

namespace HQ
{
	public class POI
	{
		public enum EStyle
		{
			eEmployeeAddr,
			eContactAddr,
			eSiteAddr,
			eUnknown,
			/// <summary>
			/// Follows the real styles, so its value, 4, is their count.
			/// </summary>
			eMax,
		}

		public PrimaryKey AddrKey { get; set; }
		public string Name { get; set; }
		public double Lat { get; set; }
		public double Lon { get; set; }
		public EStyle Style { get; set; }
		public POI(PrimaryKey inAddrKey, string inName, double inLat, double inLon, EStyle inStyle)
		{
			AddrKey = inAddrKey;
			Name = inName;
			Lat = inLat;
			Lon = inLon;
			Style = inStyle;

		}
		public static List<POI> Create(PrimaryKey inAddrKey, string inName, string inAddress, string inCity, string inState, string inZip, EStyle inStyle, bool inUpdate, ConnMgr inConnMgr)
		{
			return null;
		}
	}
}

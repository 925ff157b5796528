/*
 * Saved state of one map label. It records the address it belongs to, its coordinates, texts,
 * optional thumbnail bytes, display flags, colors, scale, balloon and arrow geometry, and stacking
 * order. Everything is a public field, so XML serialization and the reflective ToString of its
 * base can reach it.
 */
using Service.Mapping.Lib.Util;

namespace Service.Mapping.Lib.Serialization
{
	public class SerializableLabelManagerState : AbstractGenericToString<SerializableLabelManagerState>
	{
		/// <summary>
		/// Stored as a plain int; GetAddressType casts it to the enum without checking that the
		/// value is a defined member.
		/// </summary>
		public int AddressType;
		public int AddressIndex;

		public string FormId;

		public SerializableLocation Coordinates;

		public string TitleText;
		public string Line1Text;
		public string Line2Text;
		public string Proximity;
		public string Price;
		public string AssessorsParcelNumber;
		public byte[] ThumbnailImageBytes;

		public bool ShowThumbnail;
		public bool ShowProximity;
		public bool ShowPrice;
		public bool ShowAssessorsParcelNumber;
		public bool ShowProximityAsMiles;

		public SerializableColor BorderColor;
		public SerializableColor TextColor;
		public SerializableColor BackColor;

		public double Scale;

		public SerializablePoint LocalBalloonPoint;

		public SerializablePoint[] LocalBalloonPolygonPoints;

		public double ArrowAngle;

		public int ZIndex;

		public bool UsingArrowLabel;

		public AddressType GetAddressType()
		{
			AddressType addressType = (Lib.Serialization.AddressType) AddressType;
			return addressType;
		}
		
		/// <summary>
		/// Delegates to the base, which prints each public field as "name = value", one per line.
		/// </summary>
		public override string ToString()
		{
			string s = base.ToString();
			return s;
		}
	}

}

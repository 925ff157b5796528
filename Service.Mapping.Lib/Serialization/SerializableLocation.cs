/*
 * Geographic position with altitude, kept as a plain value type for serialization.
 */
namespace Service.Mapping.Lib.Serialization
{

	public struct SerializableLocation
	{
		public double Altitude;
		public double Longitude;
		public double Latitude;
	}

}

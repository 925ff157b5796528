/*
 * Two-dimensional point with double coordinates, kept as a plain value type for serialization.
 */
namespace Service.Mapping.Lib.Serialization
{
	public struct SerializablePoint
	{
		public double X;

		public double Y;
	}

}

/*
 * Kinds of address a map label can belong to; None is the zero default.
 */
namespace Service.Mapping.Lib.Serialization
{

	public enum AddressType
	{
		None = 0,
		Subject = 1,
		Comparable = 2,
		Listing = 3,
		Rental = 4,
	}

}

/*
 * Map display styles stored in saved map state; Road is the zero default.
 */
namespace Service.Mapping.Lib.Serialization
{
	public enum SerializableMapMode
	{
		Road = 0,
		Aerial = 1,
		BirdsEye = 2,
	}

}

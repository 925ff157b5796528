/*
 * List of locations that can be written to and read from XML.
 */
using System.Collections.Generic;

namespace Service.Mapping.Lib.Serialization
{

	public class SerializableLocationList : GenericXmlSerializableBase<SerializableLocationList>
	{
		public List<SerializableLocation> Locations;
	}

}

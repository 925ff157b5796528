/*
 * Base for types that convert themselves to XML text and back with an XmlSerializer built for T. T
 * is expected to be the deriving class itself, because SerializeToXml hands this object to a
 * serializer made for T.
 */
using System.IO;
using System.Xml.Serialization;

namespace Service.Mapping.Lib.Serialization
{

	public class GenericXmlSerializableBase<T>
	{
		public string SerializeToXml()
		{
			System.Type thisType = typeof( T );
			XmlSerializer x = new XmlSerializer( thisType );
			using ( StringWriter sw = new StringWriter() )
			{
				x.Serialize( sw, this );
				string xml = sw.ToString();

				return xml;
			}
		}

		public static T DeserializeFromXml( string xml )
		{
			System.Type thisType = typeof( T );
			XmlSerializer x = new XmlSerializer( thisType );
			using ( StringReader sr = new StringReader( xml ) )
			{
				object untypedObject = x.Deserialize( sr );

				// The deserialized object is cast to T, so the XML must describe a T.
				T obj = (T) untypedObject;
				return obj;
			}
		}
	}

}

/*
 * Exception for map control failures, derived from ApplicationException with the four standard
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Service.Mapping.Lib
{

	public class MapControlException : ApplicationException
	{
		public MapControlException()
			: base()
		{ }

		public MapControlException( string message )
			: base( message )
		{ }

		public MapControlException( string message, Exception innerException )
			: base( message, innerException )
		{ }

		/// <summary>
		/// Used by serialization to rebuild the exception from stored data.
		/// </summary>
		public MapControlException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{ }
	}

}

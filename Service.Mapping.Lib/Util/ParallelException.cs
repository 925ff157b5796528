/*
 * Exception that can carry a list of several exceptions raised together. It also has the usual
 * ApplicationException constructors, with message, inner exception or serialization data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Service.Mapping.Lib.Util
{
	public class ParallelException : ApplicationException
	{
		/// <summary>
		/// Set only by the two constructors that take a list; every other constructor leaves it
		/// null. The list is stored as given.
		/// </summary>
		public readonly IList<Exception> InnerExceptions;

		public ParallelException()
			: base()
		{ }

		public ParallelException( string message )
			: base( message )
		{ }

		public ParallelException( string message, Exception innerException )
			: base( message, innerException )
		{ }

		public ParallelException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{ }

		public ParallelException( IList<Exception> innerExceptions )
			: base()
		{
			InnerExceptions = innerExceptions;
		}

		public ParallelException( string message, IList<Exception> innerExceptions )
			: base( message )
		{
			InnerExceptions = innerExceptions;
		}
	}

}

/*
 * Event data telling whether loading finished with an error. The message constructor sets HasError
 * to true, and the parameterless one sets it to false with a null Error.
 */
using System;

namespace Service.Mapping.Lib
{

	public class OnReadyEventArgs : EventArgs
	{
		public readonly bool HasError;
		public readonly string Error;

		private OnReadyEventArgs( bool hasError, string error )
		{
			HasError = hasError;
			Error = error;
		}

		public OnReadyEventArgs( string error )
			: this( true, error )
		{ }

		public OnReadyEventArgs()
			: this( false, null )
		{ }
	}

}

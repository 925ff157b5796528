using System;

namespace Service.Mapping.Lib
{

	public class OnLoadingErrorEventArgs : EventArgs
	{
		/// <summary>
		/// The message the map page reported while it was loading.
		/// </summary>
		public readonly string ErrorMessage;

		public OnLoadingErrorEventArgs( string errorMessage )
		{
			ErrorMessage = errorMessage;
		}
	}

}

/*
 * Event data carrying a zoom level, set once in the constructor.
 */
using System;

namespace Service.Mapping.Lib
{

	public class ZoomChangedEventArgs : EventArgs
	{
		public readonly double Zoom;
		public ZoomChangedEventArgs( double zoom )
			: base()
		{
			Zoom = zoom;
		}
	}

}

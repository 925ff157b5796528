using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Service.Mapping.Lib.Util
{
	public static class ParallelHelper<T>
	{
		/// <summary>
		/// Runs the action on every item in parallel and returns once all have finished. When any
		/// of them fail, a ParallelException carries every inner exception.
		/// </summary>
		public static void ForEach( IEnumerable<T> items, Action<T> action )
		{
			List<Exception> exceptions = new List<Exception>();
			Parallel.ForEach( items, item =>
			{
				try
				{
					action( item );
				}
				catch ( Exception exception )
				{
					lock ( exceptions )
					{
						exceptions.Add( exception );
					}
				}
			} );

			if ( exceptions.Count > 0 )
			{
				throw new ParallelException( "One or more parallel actions failed.", exceptions );
			}
		}
	}

}

/*
 * Holds a color as one packed ARGB integer so it can be stored as XML; ToColor rebuilds the Color
 * from it.
 */
namespace Service.Mapping.Lib.Serialization
{
	public struct SerializableColor
	{
		public int Argb;

		public System.Drawing.Color ToColor()
		{
			System.Drawing.Color color = System.Drawing.Color.FromArgb( Argb );
			return color;
		}
	}

}

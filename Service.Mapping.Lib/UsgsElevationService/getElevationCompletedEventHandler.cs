using System.Web.Services;

namespace Service.Mapping.Lib.UsgsElevationService
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute( "System.Web.Services", "2.0.50727.4927" )]
	public delegate void getElevationCompletedEventHandler( object sender, getElevationCompletedEventArgs e );
}

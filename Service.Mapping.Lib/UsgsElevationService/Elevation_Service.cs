using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

namespace Service.Mapping.Lib.UsgsElevationService
{
	/// <summary>
	/// Client of the elevation web service, as the web-service proxy generator writes it; only
	/// the members this library uses.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute( "System.Web.Services", "2.0.50727.4927" )]
	[DebuggerStepThrough()]
	[DesignerCategory( "code" )]
	[WebServiceBinding( Name = "Elevation_ServiceSoap", Namespace = "http://gisdata.usgs.gov/XMLWebServices2/" )]
	public partial class Elevation_Service : SoapHttpClientProtocol
	{
		/// <summary>
		/// Gets the elevation at a point. The result node's inner text is the elevation when
		/// Elevation_Only is "true".
		/// </summary>
		[SoapDocumentMethod( "http://gisdata.usgs.gov/XMLWebServices2/getElevation", RequestNamespace = "http://gisdata.usgs.gov/XMLWebServices2/", ResponseNamespace = "http://gisdata.usgs.gov/XMLWebServices2/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
		public XmlNode getElevation( string X_Value, string Y_Value, string Elevation_Units, string Source_Layer, string Elevation_Only )
		{
			object[] results = this.Invoke( "getElevation", new object[] { X_Value, Y_Value, Elevation_Units, Source_Layer, Elevation_Only } );
			return ( (XmlNode) ( results[0] ) );
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "System.Web.Services", "2.0.50727.4927" )]
	[DebuggerStepThrough()]
	[DesignerCategory( "code" )]
	public partial class getElevationCompletedEventArgs : AsyncCompletedEventArgs
	{
		private object[] results;

		internal getElevationCompletedEventArgs( object[] results, System.Exception exception, bool cancelled, object userState )
			: base( exception, cancelled, userState )
		{
			this.results = results;
		}

		public XmlNode Result
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ( (XmlNode) ( this.results[0] ) );
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "System.Web.Services", "2.0.50727.4927" )]
	[DebuggerStepThrough()]
	[DesignerCategory( "code" )]
	public partial class getAllElevationsCompletedEventArgs : AsyncCompletedEventArgs
	{
		private object[] results;

		internal getAllElevationsCompletedEventArgs( object[] results, System.Exception exception, bool cancelled, object userState )
			: base( exception, cancelled, userState )
		{
			this.results = results;
		}

		public XmlNode Result
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ( (XmlNode) ( this.results[0] ) );
			}
		}
	}

}

// STAND-IN: not the real services. One small program on 127.0.0.1 that answers, from the data files
// beside it, as the three remote services answer the project's clients:
//   GET  .../REST/v1/Locations/?addressLine=..&locality=..&adminDistrict=..&postalCode=..&countryRegion=..&key=..
//        the Bing Maps REST Locations service, as GeocodeService reads it (addresses.csv);
//   POST .../Elevation_Service.asmx  the elevation SOAP service's getElevation (elevation.csv);
//   POST .../Service.asmx            the map service's SOAP sign-in, Authorize3 (customers.csv).
// Usage: mono Service.Mapping.StandInServers.exe [port]   (default 8731)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Service.Mapping.StandInServers
{
	public static class Program
	{
		private const string SoapEnvelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>{0}</soap:Body></soap:Envelope>";

		private static string dataDirectory;

		public static void Main( string[] args )
		{
			dataDirectory = AppDomain.CurrentDomain.BaseDirectory;
			string port = args.Length > 0 ? args[0] : "8731";
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add( "http://127.0.0.1:" + port + "/" );
			listener.Start();
			Console.WriteLine( "Stand-in servers listening on http://127.0.0.1:{0}/", port );
			while ( true )
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Answer( context );
				}
				catch ( Exception exception )
				{
					Write( context.Response, 500, "text/plain", exception.Message );
				}
			}
		}

		private static void Answer( HttpListenerContext context )
		{
			string path = context.Request.Url.AbsolutePath;
			if ( path.IndexOf( "/REST/v1/Locations", StringComparison.OrdinalIgnoreCase ) >= 0 )
			{
				Geocode( context );
				return;
			}
			XmlDocument request = new XmlDocument();
			request.Load( context.Request.InputStream );
			XmlElement call = (XmlElement) request.GetElementsByTagName( "Body", "http://schemas.xmlsoap.org/soap/envelope/" )[0].FirstChild;
			Func<string, string> argument = name =>
			{
				XmlNode node = call.GetElementsByTagName( name, call.NamespaceURI ).Cast<XmlNode>().FirstOrDefault();
				return node == null ? null : node.InnerText;
			};
			string body;
			try
			{
				body = call.LocalName == "getElevation" ? Elevation( call.NamespaceURI, argument )
					: call.LocalName == "Authorize3" ? Authorize( call.NamespaceURI, argument )
					: null;
			}
			catch ( Exception exception )
			{
				Fault( context.Response, exception.Message );
				return;
			}
			if ( body == null )
			{
				Fault( context.Response, "Unknown operation " + call.LocalName + "." );
				return;
			}
			Write( context.Response, 200, "text/xml; charset=utf-8", string.Format( SoapEnvelope, body ) );
		}

		private static IEnumerable<string[]> Rows( string file )
		{
			return File.ReadAllLines( Path.Combine( dataDirectory, file ) )
				.Where( line => line.Length > 0 && !line.StartsWith( "#" ) )
				.Select( line => line.Split( ',' ).Select( part => part.Trim() ).ToArray() );
		}

		private static string Normalize( string text )
		{
			// A unit ("12 Oak St, #4") is not part of the street that is looked up.
			return string.Join( " ", ( text ?? "" ).Split( '#' )[0].ToUpperInvariant().Replace( ".", "" ).Replace( ",", " " ).Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ) );
		}

		/// <summary>
		/// Looks the address up in addresses.csv. Rows with the same street are the candidates, kept
		/// to those in the asked city or zip when any is; a street not found at all falls back to
		/// rows with the same house number and another word of the street in common. Confidence is
		/// High when street, city, state and zip all agree, Medium when the street and the city or
		/// zip do, else Low.
		/// </summary>
		private static void Geocode( HttpListenerContext context )
		{
			var query = context.Request.QueryString;
			if ( string.IsNullOrEmpty( query["key"] ) )
			{
				Write( context.Response, 401, "application/json", "{\"statusCode\":401,\"statusDescription\":\"Unauthorized\",\"errorDetails\":[\"Access was denied. You may have entered your credentials incorrectly, or you might not have access to the requested resource or operation.\"]}" );
				return;
			}
			string street = Normalize( query["addressLine"] ), city = Normalize( query["locality"] );
			string state = Normalize( query["adminDistrict"] ), zip = Normalize( query["postalCode"] );
			zip = zip.Length > 5 ? zip.Substring( 0, 5 ) : zip;
			List<string[]> rows = Rows( "addresses.csv" ).ToList();

			List<string[]> candidates = rows.Where( row => Normalize( row[0] ) == street ).ToList();
			List<string[]> narrowed = candidates.Where( row => Normalize( row[1] ) == city || row[3] == zip ).ToList();
			if ( narrowed.Count > 0 )
				candidates = narrowed;
			if ( candidates.Count == 0 && street.Length > 0 )
			{
				string[] words = street.Split( ' ' );
				candidates = rows.Where( row =>
				{
					string[] rowWords = Normalize( row[0] ).Split( ' ' );
					return rowWords[0] == words[0] && rowWords.Skip( 1 ).Intersect( words.Skip( 1 ) ).Any();
				} ).ToList();
			}

			StringBuilder resources = new StringBuilder();
			foreach ( string[] row in candidates )
			{
				bool sameStreet = Normalize( row[0] ) == street, sameCity = Normalize( row[1] ) == city;
				bool sameState = Normalize( row[2] ) == state, sameZip = row[3] == zip;
				string confidence = sameStreet && sameCity && sameState && sameZip ? "High"
					: sameStreet && ( sameCity || sameZip ) ? "Medium" : "Low";
				if ( resources.Length > 0 )
					resources.Append( "," );
				resources.AppendFormat( CultureInfo.InvariantCulture,
					"{{\"__type\":\"Location:http://schemas.microsoft.com/search/local/ws/rest/v1\",\"name\":\"{0}, {1}, {2} {3}\",\"point\":{{\"type\":\"Point\",\"coordinates\":[{4},{5}]}},"
					+ "\"address\":{{\"addressLine\":\"{0}\",\"adminDistrict\":\"{2}\",\"countryRegion\":\"United States\",\"formattedAddress\":\"{0}, {1}, {2} {3}\",\"locality\":\"{1}\",\"postalCode\":\"{3}\"}},"
					+ "\"confidence\":\"{6}\",\"entityType\":\"Address\",\"geocodePoints\":[{{\"type\":\"Point\",\"coordinates\":[{4},{5}],\"calculationMethod\":\"Rooftop\",\"usageTypes\":[\"Display\"]}}],\"matchCodes\":[\"Good\"]}}",
					row[0], row[1], row[2], row[3], row[4], row[5], confidence );
			}
			Write( context.Response, 200, "application/json", string.Format( CultureInfo.InvariantCulture,
				"{{\"authenticationResultCode\":\"ValidCredentials\",\"resourceSets\":[{{\"estimatedTotal\":{0},\"resources\":[{1}]}}],\"statusCode\":200,\"statusDescription\":\"OK\"}}",
				candidates.Count, resources ) );
		}

		/// <summary>
		/// Interpolates the elevation (X_Value longitude, Y_Value latitude) bilinearly from the grid
		/// in elevation.csv. Outside the grid it answers the service's no-data value. The result
		/// holds one element whose text is the elevation.
		/// </summary>
		private static string Elevation( string ns, Func<string, string> argument )
		{
			double longitude = double.Parse( argument( "X_Value" ), CultureInfo.InvariantCulture );
			double latitude = double.Parse( argument( "Y_Value" ), CultureInfo.InvariantCulture );
			string[][] rows = Rows( "elevation.csv" ).ToArray();
			double south = double.Parse( rows[0][0], CultureInfo.InvariantCulture ), west = double.Parse( rows[0][1], CultureInfo.InvariantCulture ), step = double.Parse( rows[0][2], CultureInfo.InvariantCulture );
			double[][] grid = rows.Skip( 1 ).Select( row => row.Select( value => double.Parse( value, CultureInfo.InvariantCulture ) ).ToArray() ).ToArray();
			double y = ( latitude - south ) / step, x = ( longitude - west ) / step;
			double elevation = -1.79769313486231E+308;
			if ( y >= 0 && x >= 0 && y <= grid.Length - 1 && x <= grid[0].Length - 1 )
			{
				int r = Math.Min( (int) y, grid.Length - 2 ), c = Math.Min( (int) x, grid[0].Length - 2 );
				double fy = y - r, fx = x - c;
				elevation = grid[r][c] * ( 1 - fx ) * ( 1 - fy ) + grid[r][c + 1] * fx * ( 1 - fy ) + grid[r + 1][c] * ( 1 - fx ) * fy + grid[r + 1][c + 1] * fx * fy;
				if ( string.Equals( argument( "Elevation_Units" ), "FEET", StringComparison.OrdinalIgnoreCase ) )
					elevation /= 0.3048;
				elevation = Math.Round( elevation, 2 );
			}
			return string.Format( CultureInfo.InvariantCulture, "<getElevationResponse xmlns=\"{0}\"><getElevationResult><double>{1}</double></getElevationResult></getElevationResponse>", ns, elevation.ToString( "R", CultureInfo.InvariantCulture ) );
		}

		/// <summary>
		/// Signs a customer of customers.csv in: an error message for an unknown customer or a
		/// wrong password hash, else a key derived from the customer.
		/// </summary>
		private static string Authorize( string ns, Func<string, string> argument )
		{
			string customerId = argument( "customerId" ) ?? "", passwordHash = argument( "passwordHash" ) ?? "";
			bool known = Rows( "customers.csv" ).Any( row => row[0] == customerId && row[1] == passwordHash );
			string result;
			if ( !known )
			{
				result = "<Login><ErrorMessage>The customer could not be signed in.</ErrorMessage></Login>";
			}
			else
			{
				using ( SHA256 sha = SHA256.Create() )
				{
					byte[] hash = sha.ComputeHash( Encoding.UTF8.GetBytes( customerId + ":" + passwordHash ) );
					result = "<Login /><Key>" + BitConverter.ToString( hash, 0, 12 ).Replace( "-", "" ) + "</Key>";
				}
			}
			return string.Format( "<Authorize3Response xmlns=\"{0}\"><Authorize3Result>{1}</Authorize3Result></Authorize3Response>", ns, result );
		}

		private static void Fault( HttpListenerResponse response, string message )
		{
			Write( response, 500, "text/xml; charset=utf-8", string.Format( SoapEnvelope,
				"<soap:Fault><faultcode>soap:Server</faultcode><faultstring>" + System.Security.SecurityElement.Escape( message ) + "</faultstring></soap:Fault>" ) );
		}

		private static void Write( HttpListenerResponse response, int status, string contentType, string text )
		{
			byte[] bytes = Encoding.UTF8.GetBytes( text );
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write( bytes, 0, bytes.Length );
			response.OutputStream.Close();
		}
	}
}

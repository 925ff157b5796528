// STAND-IN: the map page's script, as BingMapControl uses it. It keeps the page's state in the
// library's own SerializableMapState, answers each exported function, and calls back through
// window.external (the control's JavascriptCallbackObject) as the page does. It draws nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Service.Mapping.Lib.Serialization;

namespace Mono.WebKit
{
	public class MapPage
	{
		private static readonly string[] MarkupTools = { "", "MarkupPolygon", "MarkupEraser" };
		private static readonly string[] MarkupPropertyNames = { "BorderSize", "Opacity", "ForeColor", "BackColor" };

		private readonly Control host;
		private readonly object external;
		private readonly Stack<string> undoStates = new Stack<string>();
		private readonly Dictionary<string, string> markupProperties = MarkupPropertyNames.ToDictionary( name => name, name => "" );
		private SerializableMapState state;
		private string sessionId = "";
		private string lastError;
		private string markupTool = "";
		private bool labelVisibility = true;
		private string[] args;

		public MapPage( Control host, object external )
		{
			this.host = host;
			this.external = external;
			state = new SerializableMapState
			{
				Mode = SerializableMapMode.Road,
				Zoom = 4,
				Center = new SerializableLocation { Latitude = 39.5, Longitude = -98.35 },
				ShowProximityAsMiles = true,
				Labels = new List<SerializableLabelManagerState>(),
				LabelBorderColors = Colors( -16777216 ),
				LabelTextColors = Colors( -16777216 ),
				LabelBackColors = Colors( -1 ),
			};
		}

		private static SerializableColor[] Colors( int argb )
		{
			return Enumerable.Repeat( new SerializableColor { Argb = argb }, 5 ).ToArray();
		}

		/// <summary>
		/// Calls a method of window.external by name, as the page script does.
		/// </summary>
		public static object Call( object external, string name, params object[] arguments )
		{
			return external.GetType().GetMethod( name ).Invoke( external, arguments );
		}

		/// <summary>
		/// Page callbacks run after the exported function has returned to the host.
		/// </summary>
		private void Post( string name, params object[] arguments )
		{
			host.BeginInvoke( new MethodInvoker( () => Call( external, name, arguments ) ) );
		}

		/// <summary>
		/// Runs "eval ('name(a1,a2,...)');" as Mono's HtmlDocument.InvokeScript writes it: strings
		/// come in double quotes with nothing escaped, everything else as its ToString().
		/// </summary>
		public string Evaluate( string script )
		{
			int open = script.IndexOf( '(', script.IndexOf( "('" ) + 2 );
			string name = script.Substring( script.IndexOf( "('" ) + 2, open - script.IndexOf( "('" ) - 2 ).Trim();
			string argumentText = script.Substring( open + 1, script.LastIndexOf( ")')" ) - open - 1 );
			try
			{
				args = Split( argumentText );
				string result = Dispatch( name );
				return result ?? "";
			}
			catch ( Exception exception )
			{
				lastError = string.Format( "{0}: {1}", name, exception.Message );
				return "";
			}
		}

		private static string[] Split( string text )
		{
			List<string> parts = new List<string>();
			int i = 0;
			while ( i < text.Length )
			{
				int end;
				if ( text[i] == '"' )
				{
					// A quoted argument ends at the quote before the next comma, or at the last quote.
					end = text.IndexOf( "\",", i + 1 );
					if ( end < 0 )
						end = text.LastIndexOf( '"' );
					parts.Add( text.Substring( i + 1, end - i - 1 ) );
					end++;
				}
				else
				{
					end = text.IndexOf( ',', i );
					if ( end < 0 )
						end = text.Length;
					parts.Add( text.Substring( i, end - i ).Trim() );
				}
				i = end + 1;
			}
			return parts.ToArray();
		}

		private string S( int index ) { return args[index]; }
		private int I( int index ) { return int.Parse( args[index], CultureInfo.CurrentCulture ); }
		private double D( int index ) { return double.Parse( args[index], CultureInfo.CurrentCulture ); }
		private bool B( int index ) { return bool.Parse( args[index] ); }

		private string Dispatch( string name )
		{
			switch ( name )
			{
				case "checkAccessibility": return "true";
				case "hasLastError": return ( lastError != null ).ToString();
				case "getLastError":
					string error = lastError;
					lastError = null;
					return error;
				case "setSecurityToken": sessionId = S( 0 ); return null;
				case "getSessionId": return sessionId;
				case "createLabel": return CreateLabel( D( 3 ), D( 4 ), 5 );
				case "createViewportPositionedLabel": return CreateLabel( 0, 0, 5 );
				case "clearAllLabels": Undoable(); state.Labels.Clear(); return Changed();
				case "setLabelBorderColor": return SetColor( state.LabelBorderColors );
				case "getLabelBorderColor": return state.LabelBorderColors[I( 0 )].Argb.ToString();
				case "setLabelTextColor": return SetColor( state.LabelTextColors );
				case "getLabelTextColor": return state.LabelTextColors[I( 0 )].Argb.ToString();
				case "setLabelBackColor": return SetColor( state.LabelBackColors );
				case "getLabelBackColor": return state.LabelBackColors[I( 0 )].Argb.ToString();
				case "setUsingArrowLabels": state.UsingArrowLabels = B( 0 ); return Changed();
				case "getUsingArrowLabels": return state.UsingArrowLabels.ToString();
				case "setLabelScale": state.LabelScale = D( 0 ); return Changed();
				case "getLabelScale": return state.LabelScale.ToString();
				case "setShowThumbnail": state.ShowThumbnail = B( 0 ); return Changed();
				case "getShowThumbnail": return state.ShowThumbnail.ToString();
				case "setShowPrice": state.ShowPrice = B( 0 ); return Changed();
				case "getShowPrice": return state.ShowPrice.ToString();
				case "setShowProximity": state.ShowProximity = B( 0 ); return Changed();
				case "getShowProximity": return state.ShowProximity.ToString();
				case "setShowAssessorsParcelNumber": state.ShowAssessorsParcelNumber = B( 0 ); return Changed();
				case "getShowAssessorsParcelNumber": return state.ShowAssessorsParcelNumber.ToString();
				case "setShowProximityAsMiles": state.ShowProximityAsMiles = B( 0 ); return Changed();
				case "getShowProximityAsMiles": return state.ShowProximityAsMiles.ToString();
				case "setLabelVisibility": labelVisibility = B( 0 ); return Changed();
				case "getLabelVisibility": return labelVisibility.ToString();
				case "zoomIn": return SetZoom( state.Zoom + 1 );
				case "zoomOut": return SetZoom( state.Zoom - 1 );
				case "setZoom": return SetZoom( D( 0 ) );
				case "getZoom": return state.Zoom.ToString();
				case "birdsEyeRotateLeft": return Rotate( -90 );
				case "birdsEyeRotateRight": return Rotate( 90 );
				case "setMapMode":
					SerializableMapMode mode = (SerializableMapMode) I( 0 );
					if ( !Enum.IsDefined( typeof( SerializableMapMode ), mode ) )
						throw new ArgumentException( "Unknown map mode." );
					Undoable();
					state.Mode = mode;
					return Changed();
				case "getMapMode": return ( (int) state.Mode ).ToString();
				case "saveMap": return SaveMap();
				case "loadMap": LoadMap( S( 0 ) ); return null;
				case "viewBestFit": return ViewBestFit();
				case "undo":
					if ( undoStates.Count == 0 )
						throw new InvalidOperationException( "There is nothing to undo." );
					LoadMap( undoStates.Pop() );
					if ( undoStates.Count > 0 )
						Post( "FireOnUndoDataAvailable" );
					return null;
				case "setMarkupTool":
					if ( !MarkupTools.Contains( S( 0 ) ) )
						throw new ArgumentException( "Unknown markup tool." );
					markupTool = S( 0 );
					return Changed();
				case "getMarkupTool": return markupTool;
				case "setMarkupProperty":
					if ( !markupProperties.ContainsKey( S( 0 ) ) )
						throw new ArgumentException( "Unknown markup property." );
					markupProperties[S( 0 )] = S( 1 );
					return Changed();
				case "getMarkupProperty":
					if ( !markupProperties.ContainsKey( S( 0 ) ) )
						throw new ArgumentException( "Unknown markup property." );
					return markupProperties[S( 0 )];
				default:
					throw new MissingMethodException( "The page has no function named " + name + "." );
			}
		}

		/// <summary>
		/// Keeps the state before an undoable change, so undo can restore it.
		/// </summary>
		private void Undoable()
		{
			undoStates.Push( state.SerializeToXml() );
			Post( "FireOnUndoDataAvailable" );
		}

		private string Changed()
		{
			Post( "MapImageChangedCallback" );
			return null;
		}

		private string SetColor( SerializableColor[] colors )
		{
			colors[I( 0 )] = new SerializableColor { Argb = I( 1 ) };
			return Changed();
		}

		private string CreateLabel( double longitude, double latitude, int first )
		{
			Undoable();
			string formId = S( 2 );
			state.Labels.RemoveAll( label => label.FormId == formId );
			string thumbnail = S( first + 5 );
			state.Labels.Add( new SerializableLabelManagerState
			{
				AddressType = I( 0 ),
				AddressIndex = I( 1 ),
				FormId = formId,
				Coordinates = new SerializableLocation { Longitude = longitude, Latitude = latitude },
				TitleText = S( first ),
				Line1Text = S( first + 1 ),
				Line2Text = S( first + 2 ),
				Price = S( first + 3 ),
				AssessorsParcelNumber = S( first + 4 ),
				ThumbnailImageBytes = thumbnail.Length > 0 ? Convert.FromBase64String( thumbnail ) : null,
			} );
			return Changed();
		}

		private string SetZoom( double zoom )
		{
			zoom = Math.Max( 1, Math.Min( 20, zoom ) );
			if ( zoom != state.Zoom )
			{
				Undoable();
				state.Zoom = zoom;
				Post( "FireZoomChanged", zoom );
			}
			return Changed();
		}

		private string Rotate( double degrees )
		{
			if ( state.Mode != SerializableMapMode.BirdsEye )
			{
				Post( "DisplayNoticeMessageCallback", "The map can be rotated only in bird's eye view." );
				return null;
			}
			Undoable();
			state.Heading = ( state.Heading + degrees + 360 ) % 360;
			return Changed();
		}

		private List<SerializableLabelManagerState> GeographicLabels()
		{
			return state.Labels.Where( label => label.Coordinates.Latitude != 0 && label.Coordinates.Longitude != 0 ).ToList();
		}

		private string SaveMap()
		{
			SerializableLabelManagerState subject = GeographicLabels().FirstOrDefault( label => label.GetAddressType() == AddressType.Subject );
			for ( int i = 0; i < state.Labels.Count; i++ )
			{
				SerializableLabelManagerState label = state.Labels[i];
				int type = label.AddressType;
				label.ZIndex = i;
				label.Scale = state.LabelScale;
				label.UsingArrowLabel = state.UsingArrowLabels;
				label.ShowThumbnail = state.ShowThumbnail;
				label.ShowPrice = state.ShowPrice;
				label.ShowProximity = state.ShowProximity;
				label.ShowAssessorsParcelNumber = state.ShowAssessorsParcelNumber;
				label.ShowProximityAsMiles = state.ShowProximityAsMiles;
				label.BorderColor = state.LabelBorderColors[type];
				label.TextColor = state.LabelTextColors[type];
				label.BackColor = state.LabelBackColors[type];
				label.Proximity = ( subject == null || label == subject || label.Coordinates.Latitude == 0 || label.Coordinates.Longitude == 0 ) ? "" : Proximity( subject.Coordinates, label.Coordinates );
			}
			return state.SerializeToXml();
		}

		/// <summary>
		/// The great-circle distance from the subject with its compass direction, for example
		/// "0.52 miles NE".
		/// </summary>
		private string Proximity( SerializableLocation from, SerializableLocation to )
		{
			double lat1 = from.Latitude * Math.PI / 180, lat2 = to.Latitude * Math.PI / 180;
			double dLon = ( to.Longitude - from.Longitude ) * Math.PI / 180;
			double a = Math.Pow( Math.Sin( ( lat2 - lat1 ) / 2 ), 2 ) + Math.Cos( lat1 ) * Math.Cos( lat2 ) * Math.Pow( Math.Sin( dLon / 2 ), 2 );
			double kilometres = 2 * 6371.0088 * Math.Asin( Math.Sqrt( a ) );
			double bearing = Math.Atan2( Math.Sin( dLon ) * Math.Cos( lat2 ), Math.Cos( lat1 ) * Math.Sin( lat2 ) - Math.Sin( lat1 ) * Math.Cos( lat2 ) * Math.Cos( dLon ) ) * 180 / Math.PI;
			string direction = new[] { "N", "NE", "E", "SE", "S", "SW", "W", "NW" }[(int) Math.Round( ( bearing + 360 ) % 360 / 45 ) % 8];
			return state.ShowProximityAsMiles
				? string.Format( "{0:0.00} miles {1}", kilometres * 0.621371, direction )
				: string.Format( "{0:0.00} km {1}", kilometres, direction );
		}

		private void LoadMap( string xml )
		{
			SerializableMapState loaded = SerializableMapState.DeserializeFromXml( xml );
			loaded.Labels = loaded.Labels ?? new List<SerializableLabelManagerState>();
			state = loaded;
			Post( "FireZoomChanged", state.Zoom );
			Changed();
		}

		/// <summary>
		/// Centres and zooms on the geographic labels, then asks the host for their altitudes.
		/// </summary>
		private string ViewBestFit()
		{
			List<SerializableLabelManagerState> labels = GeographicLabels();
			if ( labels.Count == 0 )
				return null;
			Undoable();
			double north = labels.Max( l => l.Coordinates.Latitude ), south = labels.Min( l => l.Coordinates.Latitude );
			double east = labels.Max( l => l.Coordinates.Longitude ), west = labels.Min( l => l.Coordinates.Longitude );
			state.Center = new SerializableLocation { Latitude = ( north + south ) / 2, Longitude = ( east + west ) / 2 };
			double span = Math.Max( north - south, east - west );
			SetZoom( span == 0 ? 15 : Math.Floor( Math.Log( 360 / span, 2 ) ) );

			SerializableLocationList list = new SerializableLocationList { Locations = labels.Select( l => l.Coordinates ).ToList() };
			host.BeginInvoke( new MethodInvoker( () =>
			{
				string xml = (string) Call( external, "GetAltitudesCallback", list.SerializeToXml() );
				List<SerializableLocation> locations = SerializableLocationList.DeserializeFromXml( xml ).Locations;
				for ( int i = 0; i < labels.Count && i < locations.Count; i++ )
				{
					labels[i].Coordinates = locations[i];
				}
			} ) );
			return Changed();
		}
	}
}

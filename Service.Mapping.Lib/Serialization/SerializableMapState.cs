/*
 * Saved map view, made up of mode, zoom, heading and center. It also holds the label display
 * settings, the label colors and two label lists. The whole state converts to and from XML through
 * its base class.
 */
using System.Collections.Generic;

namespace Service.Mapping.Lib.Serialization
{
	public class SerializableMapState : GenericXmlSerializableBase<SerializableMapState>
	{
		public SerializableMapMode Mode;
		public double Zoom;
		public double Heading;
		public SerializableLocation Center;

		public bool BirdsEyeLabelsIsInitialized;

		public double LabelScale;

		public bool ShowThumbnail;
		public bool ShowPrice;
		public bool ShowProximity;
		public bool ShowAssessorsParcelNumber;
		public bool ShowProximityAsMiles;
		public bool UsingArrowLabels;

		/// <summary>
		/// Labels for the ordinary view; BirdsEyeLabels keeps a separate set, with
		/// BirdsEyeLabelsIsInitialized as a separately stored flag.
		/// </summary>
		public List<SerializableLabelManagerState> Labels;
		public List<SerializableLabelManagerState> BirdsEyeLabels;

		public SerializableColor[] LabelBorderColors;
		public SerializableColor[] LabelTextColors;
		public SerializableColor[] LabelBackColors;

		public bool RotateCloseBalloonLabelsOnBalloonEnabled;
		public bool RotateCloseArrowLabelsOnArrowEnabled;
	}

}

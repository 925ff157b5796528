/*
 * Keeps the mapper's settings as an XML file in the report program's private folder. The
 * constructor first lets each property take its initializer default, then overrides it with any
 * saved value. A saved value is an element whose local name matches a writable property, and its
 * text is turned into the property's type by that type's TypeConverter with the invariant culture.
 * Save does the reverse for every property with a public setter, so a value survives a restart
 * only if it makes this round trip.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;

using Branevik.Lib.Tra.TraOleNet;

using Service.Mapping.Forms;

namespace Service.Mapping.Branevik
{
  /// <summary>
  /// The mapper's settings inside the report program. Values are kept in the report program's
  /// private folder, one element per setting, read when the provider is created and written by
  /// Save.
  /// </summary>
  public class BranevikSettingsProvider : SettingsProvider
  {
    #region Fields

    /// <summary>
    /// Fixed once in the constructor, so Save always rewrites the same file that was read.
    /// </summary>
    private readonly string settingsPath;

    #endregion Fields

    #region Constructors

    public BranevikSettingsProvider(TraConfig config)
    {
      this.Config = config;
      this.settingsPath = Path.Combine(config.PrivateDir, "Service.Mapping.settings.xml");
      if (File.Exists(this.settingsPath))
      {
        // Only direct children of the root are read, and the root's name is not checked. A file
        // that is not well-formed XML makes Load throw, so the constructor fails.
        foreach (XElement element in XDocument.Load(this.settingsPath).Root.Elements())
        {
          // GetType gives the runtime type, so a subclass's public properties are matched too.
          // Names are compared case-sensitively, and an element that matches no property is
          // skipped.
          PropertyInfo property = GetType().GetProperty(element.Name.LocalName);
          // CanWrite is also true for a private setter such as Config's. Save never writes a
          // Config element, so files it produced never reach that case.
          if (property != null && property.CanWrite)
            property.SetValue(this, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(element.Value));
        }
      }
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// The private setter keeps Config out of Save's output, because GetSetMethod() returns null
    /// for non-public setters.
    /// </summary>
    public TraConfig Config { get; private set; }
    /// <summary>
    /// The getter-only members here have no setter, so they are neither loaded nor saved.
    /// </summary>
    public IWebProxy Proxy { get { return null; } }
    public string ApplicationName { get { return "Location Maps"; } }
    public string FormProductName { get { return "Location Maps"; } }
    public string MapUrl { get; set; } = "https://location.mapservice.example/Map.aspx";
    public Size MapSize { get; set; } = new Size(800, 600);
    public string MapTitleCellId { get; set; } = "MapTitle";
    public bool LastWindowMaximized { get; set; }

    public bool ScrubAddresses { get; set; } = true;
    public bool ShowGuidanceForNonGeocodedLabels { get; set; } = true;
    public bool UseCompForSalesCaptions { get; set; } = true;
    public bool ShowPriceOnLabels { get; set; } = true;
    public bool ShowApnOnLabels { get; set; } = true;
    public bool ShowProximityOnLabels { get; set; } = true;
    public bool ShowThumbnailOnLabels { get; set; } = true;
    public bool UseArrowLabels { get; set; }
    /// <summary>
    /// The default 2 equals LabelScale.Large.
    /// </summary>
    public int LabelScale { get; set; } = 2;
    public bool TransferProximities { get; set; } = true;
    public int LastWindowWidth { get; set; }
    public int LastWindowHeight { get; set; }
    public int LastWindowX { get; set; }
    public int LastWindowY { get; set; }
    public Color SubjectLabelBorderColor { get; set; } = Color.Red;
    public Color SubjectLabelTextColor { get; set; } = Color.Black;
    public Color SubjectLabelBackColor { get; set; } = Color.White;
    public Color ComparableLabelBorderColor { get; set; } = Color.Green;
    public Color ComparableLabelTextColor { get; set; } = Color.Black;
    public Color ComparableLabelBackColor { get; set; } = Color.White;
    public Color ListingLabelBorderColor { get; set; } = Color.Blue;
    public Color ListingLabelTextColor { get; set; } = Color.Black;
    public Color ListingLabelBackColor { get; set; } = Color.White;
    public Color RentalLabelBorderColor { get; set; } = Color.Purple;
    public Color RentalLabelTextColor { get; set; } = Color.Black;
    public Color RentalLabelBackColor { get; set; } = Color.White;
    public Color MarkupBorderColor { get; set; } = Color.Black;
    public Color MarkupBackColor { get; set; } = Color.Yellow;
    public double MarkupBorderSize { get; set; } = 1.0;
    public double MarkupOpacity { get; set; } = 0.25;

    #endregion Properties

    #region Public methods

    /// <summary>
    /// Writes every setting that can be set.
    /// </summary>
    public void Save()
    {
      // Saved text round-trips through the same converters, for example MapSize becomes "800, 600"
      // and Color.Red becomes "Red". Load does not depend on element order.
      XElement root = new XElement("settings",
        GetType().GetProperties().Where(property => property.CanWrite && property.GetSetMethod() != null).Select(property =>
          new XElement(property.Name, TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(property.GetValue(this)))));
      // The whole file is replaced, so values for names that are no longer properties are dropped.
      root.Save(this.settingsPath);
    }

    #endregion Public methods
  }
}

/*
 * Tests of MainForm and its map control once the map page has reported ready. The tests read
 * private controls by field name and invoke private handlers through Ui.Call. AddRow feeds address
 * rows into the form's table. Geocode and elevation answers are fixed per address, so the expected
 * coordinates, localities and altitude ranges depend on the exact addresses used. The elevation
 * endpoint comes from the SERVICE_MAPPING_ELEVATION_URL environment variable, which one test
 * overrides and restores.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Service.Mapping.Forms;
using Service.Mapping.Lib;
using Service.Mapping.Lib.Serialization;
using Xunit;

namespace Service.Mapping.Tests
{
    /// <summary>
    /// The map jobs of MainForm and BingMapControl, on the stand-in map page and servers.
    /// </summary>
    public class MapTests
    {
        /// <summary>
        /// The map is the form's field named "mapLayout".
        /// </summary>
        private static BingMapControl Map(MainForm form)
        {
            return Ui.Field<BingMapControl>(form, "mapLayout");
        }

        /// <summary>
        /// The values are positional and must follow the table's column order. The type is stored
        /// as a short, and the name column is the type followed by the id, for example "Subject S".
        /// Latitude, longitude and the other null entries read back as DBNull until geocoding fills
        /// them.
        /// </summary>
        private static DataRow AddRow(MainForm form, string id, AddressType type, string street, string city, string state, string zip)
        {
            return form.AddressesTable.Rows.Add(id, (short)type, true, type + " " + id, street, city, state, zip, "United States", "", null, null, "", null);
        }

        /// <summary>
        /// Single throws if no label, or more than one label, carries the row's id.
        /// </summary>
        private static SerializableLabelManagerState Label(MainForm form, string id)
        {
            return Map(form).GetLocationData().Single(label => label.FormId == id);
        }

        /// <summary>
        /// The settings are set before the form opens and must reach both the map and the form's
        /// controls. LabelScale 3 becomes a map scale of 0.8, and a later test maps 1 to 0.6; both
        /// cases fit 0.5 + 0.1 × value.
        /// </summary>
        [Fact]
        public void ReadyMapTakesTheSettingsAndTheFormShowsThem()
        {
            Ui.Run(() =>
            {
                TestSettingsProvider settings = new TestSettingsProvider { ShowPriceOnLabels = false, LabelScale = 3, UseArrowLabels = true, SubjectLabelBorderColor = Color.Blue, MarkupOpacity = 0.5 };
                MainForm form = Ui.OpenMap(settings);
                BingMapControl map = Map(form);
                Assert.False(map.GetShowPrice());
                Assert.True(map.GetUsingArrowLabels());
                Assert.Equal(0.8, map.GetLabelScale(), 6);
                Assert.Equal(Color.Blue.ToArgb(), map.GetLabelBorderColor(AddressType.Subject).ToArgb());
                // The page reports opacity as the fraction, while the form's box shows it as a
                // percent (50).
                Assert.Equal("0.5", map.GetMarkupProperty("Opacity"));
                Assert.False(Ui.Field<CheckBox>(form, "chkShowPrices").Checked);
                Assert.Equal(3, Ui.Field<TrackBar>(form, "tbLabelSize").Value);
                // Arrow labels disable the balloon options group.
                Assert.False(Ui.Field<GroupBox>(form, "grpBalloonOptions").Enabled);
                Assert.Equal(50m, Ui.Field<NumericUpDown>(form, "numMarkupOpacity").Value);
                // The layout tab is not present before geocoding; after geocoding it becomes the
                // selected tab.
                Assert.False(Ui.Field<TabControl>(form, "tcWorkspace").TabPages.Contains(Ui.Field<TabPage>(form, "tabLayout")));
            });
        }

        /// <summary>
        /// The address "no map here" gives a page that never reports ready, so only the load timer
        /// ends the wait.
        /// </summary>
        [Fact]
        public void UnusableMapAddressIsReportedAsALoadingError()
        {
            Ui.Run(() =>
            {
                using (Dialogs dialogs = new Dialogs())
                {
                    MainForm form = new MainForm(new TestSettingsProvider(), "no map here", "test-key", null);
                    form.InitializeMap();
                    // The page never tells that it is ready; its minute is shortened here.
                    Ui.Field<Timer>(Map(form), "mapLoadTimer").Interval = 100;
                    form.Show();
                    Ui.WaitFor(() => dialogs.Messages.Count > 0);
                    Assert.StartsWith("An error occurred while loading the map control:", dialogs.Messages[0]);
                    // A load failure marks the form Abort and keeps geocoding disabled.
                    Assert.Equal(DialogResult.Abort, form.DialogResult);
                    Assert.False(Ui.Field<Button>(form, "btnGeocode").Enabled);
                    // The timeout is reported once.
                    Ui.Pump(1000);
                    Assert.Single(dialogs.Messages, message => message.Contains("timed out while waiting for the map"));
                }
            });
        }

        /// <summary>
        /// Three rows cover the three geocoding outcomes: one High match, several matches, and
        /// none. The dialog callback picks the second entry (Chatham) in the selection dialog and
        /// presses Yes on any other dialog. Geocoding also switches the button text and the tab,
        /// places the labels, and fetches altitudes.
        /// </summary>
        [Fact]
        public void GetMapGeocodesTheRowsAndPlacesLabelsWithAltitudes()
        {
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenMap();
                DataRow high = AddRow(form, "S", AddressType.Subject, "1200 oak street", "springfield", "IL", "62704");
                DataRow several = AddRow(form, "C1", AddressType.Comparable, "410 Lincoln Way", "", "IL", "");
                DataRow none = AddRow(form, "C2", AddressType.Comparable, "5 Nowhere Road", "Springfield", "IL", "62704");
                string offered = null;
                using (Dialogs dialogs = new Dialogs(dialog =>
                {
                    if (dialog is AddressSelectionForm)
                    {
                        ListBox list = Ui.Field<ListBox>(dialog, "lstAddresses");
                        offered = string.Join("|", list.Items.Cast<StreetAddress>().Select(a => a.Locality));
                        list.SelectedIndex = 1;
                        Ui.Field<Button>(dialog, "btnOK").PerformClick();
                    }
                    else
                    {
                        Ui.Field<Button>(dialog, "btnYes").PerformClick();
                    }
                    return true;
                }))
                {
                    Ui.Field<Button>(form, "btnGeocode").PerformClick();
                    // Geocoding, labelling and the altitude lookup finish within this pumped time
                    // before the checks run.
                    Ui.Pump(1500);
                    // Only the guidance on skipped addresses was shown; no error.
                    Assert.Single(dialogs.Messages);
                }

                // One High match is taken as the service wrote it.
                Assert.Equal("1200 Oak Street", high["Address"]);
                Assert.Equal(39.7905, high["Latitude"]);
                Assert.Equal("High", high["Confidence"]);
                // Several matches ask for a choice, and the chosen one replaces the address.
                Assert.Equal("Springfield|Chatham|Rochester", offered);
                Assert.Equal("Chatham", several["Locality"]);
                Assert.Equal(-89.7043, several["Longitude"]);
                // No match leaves the row at 0,0.
                Assert.Equal(0d, none["Latitude"]);
                Assert.Equal("", none["Confidence"]);

                Assert.Equal("&Update Labels", Ui.Field<Button>(form, "btnGeocode").Text);
                Assert.Equal(Ui.Field<TabPage>(form, "tabLayout"), Ui.Field<TabControl>(form, "tcWorkspace").SelectedTab);
                Assert.Equal(39.7905, Label(form, "S").Coordinates.Latitude);
                // The label's second line uses the service's locality and ZIP.
                Assert.Equal("Springfield, IL 62704", Label(form, "S").Line2Text);
                // The ungeocoded row gets a label in the map's corner, with no coordinates.
                Assert.Equal(0d, Label(form, "C2").Coordinates.Latitude);
                // The ungeocoded row's label is the last one in the list.
                Assert.Equal("C2", Map(form).GetLocationData().Last().FormId);
                // View best fit asked the elevation service for the geographic labels' altitudes.
                Assert.InRange(Label(form, "S").Coordinates.Altitude, 150, 200);
                Assert.Equal(0d, Label(form, "C2").Coordinates.Altitude);
                // Proximity is a distance with two decimals and a compass direction, measured from
                // the subject.
                Assert.Matches(@"^8\.\d\d miles S$", Label(form, "C1").Proximity);
            });
        }

        /// <summary>
        /// An empty key is refused by the service, and its HTTP status 401 appears in the reported
        /// message. The row keeps DBNull coordinates, and user input is enabled again afterwards.
        /// </summary>
        [Fact]
        public void GeocodingWithARefusedKeyIsReported()
        {
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenMap(key: "");
                DataRow row = AddRow(form, "S", AddressType.Subject, "1200 Oak Street", "Springfield", "IL", "62704");
                using (Dialogs dialogs = new Dialogs())
                {
                    Ui.Field<Button>(form, "btnGeocode").PerformClick();
                    Ui.WaitFor(() => dialogs.Messages.Count > 0);
                    Assert.Contains("401", dialogs.Messages[0]);
                }
                Assert.Equal(DBNull.Value, row["Latitude"]);
                Assert.True(form.UserInputEnabled);
            });
        }

        [Fact]
        public void ElevationFailureIsReportedAndTheLabelsStay()
        {
            // The environment is process-wide, so the old value is saved and restored in the
            // finally block. Otherwise later tests would reach the unreachable endpoint. A saved
            // null removes the variable again.
            string elevationUrl = Environment.GetEnvironmentVariable("SERVICE_MAPPING_ELEVATION_URL");
            // Port 1 on the loopback address has no service, so the elevation request fails.
            Environment.SetEnvironmentVariable("SERVICE_MAPPING_ELEVATION_URL", "http://127.0.0.1:1/Elevation_Service.asmx");
            try
            {
                Ui.Run(() =>
                {
                    MainForm form = Ui.OpenMap();
                    AddRow(form, "S", AddressType.Subject, "1200 Oak Street", "Springfield", "IL", "62704");
                    using (Dialogs dialogs = new Dialogs())
                    {
                        Ui.Field<Button>(form, "btnGeocode").PerformClick();
                        Ui.WaitFor(() => dialogs.Messages.Count > 0);
                        Assert.True(dialogs.Messages[0].StartsWith("An error occurred while obtaining elevation data:"), dialogs.Messages[0]);
                    }
                    Ui.Pump();
                    // The label survives the failure with altitude 0.
                    Assert.Equal(0d, Label(form, "S").Coordinates.Altitude);
                    Assert.True(form.UserInputEnabled);
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("SERVICE_MAPPING_ELEVATION_URL", elevationUrl);
            }
        }

        /// <summary>
        /// Calls the page's scripting object directly, as the page does after a best fit. de-DE
        /// writes 39.7905 as "39,7905", so a lookup that formats numbers with the current culture
        /// would send numbers the service cannot read. Both the current and the default culture are
        /// restored in the finally block.
        /// </summary>
        [Fact]
        public void ElevationLookupKeepsTheServiceNumberFormatUnderACommaCulture()
        {
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenMap();
                object page = Ui.Field<WebBrowser>(Map(form), "browser").ObjectForScripting;
                SerializableLocationList list = new SerializableLocationList { Locations = new List<SerializableLocation> { new SerializableLocation { Latitude = 39.7905, Longitude = -89.6632 } } };
                // The lookups run on worker threads, which take the default culture.
                CultureInfo culture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo("de-DE");
                try
                {
                    using (Dialogs dialogs = new Dialogs())
                    {
                        // As the page asks for the labels' altitudes after a best fit.
                        string xml = (string)Ui.Call(page, "GetAltitudesCallback", list.SerializeToXml());
                        Assert.Empty(dialogs.Messages);
                        // The answer comes back as the same XML list, with the altitude filled in.
                        Assert.InRange(SerializableLocationList.DeserializeFromXml(xml).Locations[0].Altitude, 150, 200);
                    }
                }
                finally
                {
                    CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = culture;
                }
            });
        }

        /// <summary>
        /// Each option is changed the way the user would change it, then read from both the map and
        /// the settings. Proximity starts on with default settings, so one click turns it off.
        /// </summary>
        [Fact]
        public void LabelOptionsAndColoursReachTheMapAndTheSettings()
        {
            Ui.Run(() =>
            {
                TestSettingsProvider settings = new TestSettingsProvider();
                MainForm form = Ui.OpenMap(settings);
                BingMapControl map = Map(form);

                Ui.Call(Ui.Field<CheckBox>(form, "chkShowProximity"), "OnClick", EventArgs.Empty);
                Assert.False(map.GetShowProximity());
                Assert.False(settings.ShowProximityOnLabels);

                Ui.Field<RadioButton>(form, "radArrowLabels").PerformClick();
                Assert.True(map.GetUsingArrowLabels());
                Assert.True(settings.UseArrowLabels);

                TrackBar size = Ui.Field<TrackBar>(form, "tbLabelSize");
                size.Value = 1;
                // Setting Value does not run the form's scroll handler, so the handler is called
                // directly with the new value of 1.
                Ui.Call(form, "HandleLabelSizeScroll", size, EventArgs.Empty);
                Assert.Equal(0.6, map.GetLabelScale(), 6);
                Assert.Equal(1, settings.LabelScale);

                ColorDialog colors = Ui.Field<ColorDialog>(form, "dlgColor");
                // The colour dialog is answered by setting its colour and pressing its OK button.
                // The chosen colour must reach the map, the settings and the button's own
                // BackColor.
                using (new Dialogs(dialog =>
                {
                    colors.Color = Color.Orange;
                    Ui.Field<Button>(colors, "okButton").PerformClick();
                    return true;
                }))
                {
                    Ui.Call(Ui.Field<Button>(form, "btnBackRentals"), "OnClick", EventArgs.Empty);
                }
                Assert.Equal(Color.Orange.ToArgb(), map.GetLabelBackColor(AddressType.Rental).ToArgb());
                Assert.Equal(Color.Orange.ToArgb(), settings.RentalLabelBackColor.ToArgb());
                Assert.Equal(Color.Orange.ToArgb(), Ui.Field<Button>(form, "btnBackRentals").BackColor.ToArgb());
            });
        }

        /// <summary>
        /// Undo works in reverse order: the zoom change is undone first and the switch to aerial
        /// view second. ZoomChanged must have fired exactly once, with the new zoom of 5, by the
        /// time the zoom is read.
        /// </summary>
        [Fact]
        public void MapModeAndZoomChangesCanBeUndone()
        {
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenMap();
                BingMapControl map = Map(form);
                Button undo = Ui.Field<Button>(form, "btnUndo");
                List<double> zooms = new List<double>();
                map.ZoomChanged += (sender, e) => zooms.Add(e.Zoom);

                Ui.Field<RadioButton>(form, "radAerialView").PerformClick();
                Assert.Equal(SerializableMapMode.Aerial, map.GetMapMode());
                map.ZoomIn();
                Ui.Pump();
                Assert.Equal(5, map.GetZoom());
                Assert.Equal(new[] { 5d }, zooms);
                Assert.True(undo.Enabled);

                Ui.Call(undo, "OnClick", EventArgs.Empty);
                Ui.Pump();
                // Undo returns the zoom to its starting value of 4.
                Assert.Equal(4, map.GetZoom());
                // The earlier change can still be undone.
                Assert.True(undo.Enabled);
                Ui.Call(undo, "OnClick", EventArgs.Empty);
                Assert.Equal(SerializableMapMode.Road, map.GetMapMode());
            });
        }

        /// <summary>
        /// The polygon tool sets the map's tool and a status hint. Opacity 40 reaches the page as
        /// "0.4", and border size index 2 reaches it as "3". Escape clears the tool, the status
        /// text and the toolbar check.
        /// </summary>
        [Fact]
        public void MarkupToolAndPropertiesFollowTheToolbarAndEscape()
        {
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenMap();
                BingMapControl map = Map(form);
                Ui.Field<ToolStripButton>(form, "toolStripButtonMarkupPolygon").PerformClick();
                Ui.Pump();
                Assert.Equal("MarkupPolygon", map.GetMarkupTool());
                Assert.StartsWith("To complete your Neighborhood Boundary", Ui.Field<Label>(form, "lblStatus").Text);

                Ui.Field<NumericUpDown>(form, "numMarkupOpacity").Value = 40;
                Ui.Field<ComboBox>(form, "cmboMarkupBorderSize").SelectedIndex = 2;
                Assert.Equal("0.4", map.GetMarkupProperty("Opacity"));
                Assert.Equal("3", map.GetMarkupProperty("BorderSize"));

                // The form's KeyDown handler is invoked directly with Escape.
                Ui.Call(form, "MainForm_KeyDown", form, new KeyEventArgs(Keys.Escape));
                Assert.Equal("", map.GetMarkupTool());
                Assert.Equal("", Ui.Field<Label>(form, "lblStatus").Text);
                Assert.False(Ui.Field<ToolStripButton>(form, "toolStripButtonMarkupPolygon").Checked);

                // An error on the page comes back as an exception of the control.
                MapControlException error = Assert.Throws<MapControlException>(() => map.SetMarkupTool("Lasso"));
                // The page's own error text is kept in the exception message.
                Assert.Contains("Unknown markup tool.", error.Message);
            });
        }
    }
}

/*
 * These tests drive the mapping program through its real forms on the one UI thread that Ui.Run
 * provides. Each test copies the sample report and builds a TraToolkit over the copy. It then
 * either shows the splash, calls Program.Main, or uses StartBehindTheLicence, which skips the
 * licence check and goes straight to sign-in. Tests that need the main form read it from
 * splash.ApplicationForm after the splash has set its DialogResult. A Dialogs instance records
 * message box texts and answers other modal forms while a test waits. Two tests run without the UI
 * thread: one checks how ReportAddressManager packs its ids, the other checks a settings round
 * trip.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Branevik.Lib.Tra;
using Branevik.Lib.Tra.TraOleNet;
using Service.Mapping.Branevik;
using Service.Mapping.Lib;
using Service.Mapping.Lib.Serialization;
using Xunit;

namespace Service.Mapping.Tests
{
    /// <summary>
    /// Service.Mapping.Branevik: the start, the licence and sign-in steps, reading the report, the edit or delete
    /// dialog and the settings. Everything after the licence check is entered by the test.
    /// </summary>
    public class ReportTests
    {
        public const string CustomerId = "CUST-1001";
        /// <summary>
        /// Every sign-in made here passes this same password argument; only the customer id changes
        /// between tests.
        /// </summary>
        public const string PasswordHash = "5f933566e6a228758725650790720349";

        /// <summary>
        /// Runs the splash from the sign-in step on, as it goes on after a valid licence.
        /// </summary>
        public static SplashForm StartBehindTheLicence(TraToolkit traTool, BranevikSettingsProvider settings, string imageId, string customerId = CustomerId)
        {
            // The splash is built but never shown. imageId is passed on unchanged: tests pass null
            // for a new map and "MAP_LOCATION" to edit the stored one.
            SplashForm splash = new SplashForm(traTool, settings, imageId);
            // Ui.Call reaches the private method by reflection and rethrows any exception from
            // inside it with its own type, not as a TargetInvocationException.
            Ui.Call(splash, "DoRetrieveAuthorizationKey", customerId, PasswordHash);
            // The splash sets DialogResult itself when sign-in ends: OK on success and Cancel on
            // refusal, as the tests below check. If neither comes within 20 seconds, WaitFor
            // throws a TimeoutException.
            Ui.WaitFor(() => splash.DialogResult != DialogResult.None, 20000);
            // This pumps messages for another 300 ms, so work queued after the result has run
            // before the caller reads ApplicationForm.
            Ui.Pump();
            return splash;
        }

        private static DataRow Row(BranevikMainForm form, string id)
        {
            // Rows.Find searches by the table's primary key. It returns null for an unknown id, so
            // an indexer used on that result throws.
            return form.AddressesTable.Rows.Find(id);
        }

        [Fact]
        public void NormalStartEndsAtTheLicenceRefusal()
        {
            Ui.Run(() =>
            {
                TraToolkit traTool = new TraToolkit(Ui.CopySampleReport());
                using (Dialogs dialogs = new Dialogs())
                using (SplashForm splash = new SplashForm(traTool, new BranevikSettingsProvider(traTool.Config), null))
                {
                    // The open Dialogs instance answers the licence message box; without it,
                    // ShowDialog would never return.
                    Assert.Equal(DialogResult.Cancel, splash.ShowDialog());
                    Assert.Equal(new[] { "No valid license for Location Maps was found." }, dialogs.Messages);
                    Assert.Null(splash.ApplicationForm);
                }
            });
        }

        [Fact]
        public void SignInRefusalEndsTheSplash()
        {
            Ui.Run(() =>
            {
                TraToolkit traTool = new TraToolkit(Ui.CopySampleReport());
                using (Dialogs dialogs = new Dialogs())
                {
                    // The server refuses this customer id, so the only message shown is the
                    // authorization error.
                    SplashForm splash = StartBehindTheLicence(traTool, new BranevikSettingsProvider(traTool.Config), null, "CUST-9999");
                    Assert.Equal(DialogResult.Cancel, splash.DialogResult);
                    Assert.StartsWith("An error occurred while authorizing the request:", dialogs.Messages.Single());
                    Assert.Null(splash.ApplicationForm);
                }
            });
        }

        [Fact]
        public void ReportIsReadIntoAddendaAndAddressRows()
        {
            Ui.Run(() =>
            {
                TraToolkit traTool = new TraToolkit(Ui.CopySampleReport());
                SplashForm splash = StartBehindTheLicence(traTool, new BranevikSettingsProvider(traTool.Config), null);
                Assert.Equal(DialogResult.OK, splash.DialogResult);
                BranevikMainForm form = splash.ApplicationForm;

                ComboBox addenda = Ui.Field<ComboBox>(form, "formComboBox");
                Assert.Equal(new[] { "location", "xmapa" }, addenda.Items.Cast<TraMapAddendumData>().Select(a => a.FormId));
                Assert.Equal("Neighborhood Map", ((TraMapAddendumData)addenda.Items[1]).Title);
                Assert.Equal("Location Map", Ui.Field<TextBox>(form, "titleTextBox").Text);

                Assert.Equal(new[] { "Subject", "Comp 1", "Comp 2", "Comp 3", "Listing 4", "Rental 5" },
                    form.AddressesTable.Rows.Cast<DataRow>().Select(r => (string)r["Caption"]));
                DataRow subject = Row(form, "0");
                Assert.Equal("1200 Oak Street, #4", subject["Address"]);
                Assert.Equal("IL", subject["AdminDistrict"]);
                Assert.Equal("62704-1234", subject["PostalCode"]);
                Assert.Equal("APN: 14-28-301-012", subject["Information"]);
                // The subject has no coordinates until geocoding fills them in; row 2 already has
                // a latitude from the report.
                Assert.Equal(DBNull.Value, subject["Latitude"]);
                Assert.Equal("$350,000", Row(form, "1")["Information"]);
                Assert.NotEqual(DBNull.Value, Row(form, "1")["Bitmap"]);
                Assert.Equal("$298,500", Row(form, "2")["Information"]);
                Assert.Equal(39.7852, Row(form, "2")["Latitude"]);
                // Comp 3 has no price, and its Information is an empty string, not DBNull.
                Assert.Equal("", Row(form, "3")["Information"]);
                // The Type column holds shorts, so a plain int 3 would not compare equal to it.
                Assert.Equal((short)3, Row(form, "4")["Type"]);
                Assert.Equal("$325,000", Row(form, "4")["Information"]);
                Assert.Equal("77 Elm Court, #2B", Row(form, "5")["Address"]);
                Assert.Equal((short)4, Row(form, "5")["Type"]);
                Assert.Equal("$1,450", Row(form, "5")["Information"]);

                // Every address of the sample is found; the map gets a label for each row.
                form.Show();
                // Dialogs is created after Show, so it catches any message box raised during
                // geocoding; an empty Messages list means geocoding raised no error.
                using (Dialogs dialogs = new Dialogs())
                {
                    Ui.Field<Button>(form, "btnGeocode").PerformClick();
                    // No condition is awaited here, so geocoding is expected to finish within this
                    // one second of pumping.
                    Ui.Pump(1000);
                    Assert.Empty(dialogs.Messages);
                }
                Assert.Equal("High", Row(form, "0")["Confidence"]);
                Assert.Equal(39.7905, Row(form, "0")["Latitude"]);
                SerializableLabelManagerState[] labels = Ui.Field<BingMapControl>(form, "mapLayout").GetLocationData().ToArray();
                Assert.Equal(new[] { "0", "1", "2", "3", "4", "5" }, labels.Select(l => l.FormId).OrderBy(id => id));
                // The subject's Information is its APN; a comp's is its price.
                Assert.Equal("APN: 14-28-301-012", labels.Single(l => l.FormId == "0").AssessorsParcelNumber);
                Assert.Equal("", labels.Single(l => l.FormId == "0").Price);
                Assert.Equal("$350,000", labels.Single(l => l.FormId == "1").Price);
                Assert.Equal("", labels.Single(l => l.FormId == "1").AssessorsParcelNumber);
            });
        }

        [Fact]
        public void EditingAStoredMapLoadsItAndTheRowsFollowIt()
        {
            Ui.Run(() =>
            {
                TraToolkit traTool = new TraToolkit(Ui.CopySampleReport());
                // A unit already written after the street is not appended a second time.
                traTool.SetCellText("URAR", "SubjectStreetAddress", "1200 Oak Street, #4");
                // "MAP_LOCATION" opens the stored map. Its saved state, not the report, decides
                // the selected addendum, the visible rows, the coordinates, the view and the zoom.
                SplashForm splash = StartBehindTheLicence(traTool, new BranevikSettingsProvider(traTool.Config), "MAP_LOCATION");
                BranevikMainForm form = splash.ApplicationForm;

                Assert.Equal("1200 Oak Street, #4", Row(form, "0")["Address"]);
                Assert.Equal("location", ((TraMapAddendumData)Ui.Field<ComboBox>(form, "formComboBox").SelectedItem).FormId);
                Assert.True(Ui.Field<TabControl>(form, "tcWorkspace").TabPages.Contains(Ui.Field<TabPage>(form, "tabLayout")));
                // The DataTable filter expression keeps only rows marked visible, so rows 3 and 5
                // are hidden in the stored map.
                Assert.Equal(new[] { "0", "1", "2", "4" }, form.AddressesTable.Select("Visible = true").Select(r => (string)r["ID"]));
                Assert.Equal(39.7891, Row(form, "1")["Latitude"]);
                Assert.Equal(-89.6481, Row(form, "4")["Longitude"]);
                Assert.True(Ui.Field<RadioButton>(form, "radAerialView").Checked);
                Assert.Equal(14, Ui.Field<TrackBar>(form, "tckZoom").Value);
            });
        }

        [Fact]
        public void ReportAddressManagerPacksTypeAndIndexIntoLabelIds()
        {
            ReportAddressManager manager = new ReportAddressManager();
            // The expected ids fit a per-type code times 100 plus the index: 2 for RES_CONDO gives
            // 205, 115 for RES_STPO_CONDO gives 11505, and 0 for the fallback gives 3.
            Assert.Equal(205, manager.Add(TraComparableType.RES_CONDO, 5, "1 Main St"));
            Assert.Equal(11505, manager.Add(TraComparableType.RES_STPO_CONDO, 5, "2 Main St"));
            // A type missing from the table falls back to the id of RES_GENERAL.
            Assert.Equal(3, manager.Add(TraComparableType.ListingType, 3, "3 Main St"));
            // RES_GENERAL with index 3 would also map to id 3, which the ListingType row already
            // holds, so Add throws on the duplicate.
            Assert.Throws<ArgumentException>(() => manager.Add(TraComparableType.RES_GENERAL, 3, "4 Main St"));

            TraComparableType type;
            int index;
            string street;
            Assert.True(manager.Get(11505, out type, out index, out street));
            Assert.Equal(TraComparableType.RES_STPO_CONDO, type);
            Assert.Equal(5, index);
            Assert.Equal("2 Main St", street);
            // Id 1307 was never added, so Get returns false and sets type to NA and street to
            // null.
            Assert.False(manager.Get(1307, out type, out index, out street));
            Assert.Equal(TraComparableType.NA, type);
            Assert.Null(street);
        }

        [Fact]
        public void StartWithAMapImageOffersEditOrDeleteAndDeleteClearsTheMap()
        {
            string report = Ui.CopySampleReport();
            // Program.Main receives only the image id, so the copied report's path is passed
            // through this variable.
            Environment.SetEnvironmentVariable("SERVICE_MAPPING_REPORT", report);
            Ui.Run(() =>
            {
                // The order matters: Edit runs first while the stored map still exists, and Delete
                // then removes it for the checks after Ui.Run.
                foreach (string button in new[] { "&Edit Map", "&Delete Map" })
                {
                    bool pictureShown = false;
                    using (Dialogs dialogs = new Dialogs(form =>
                    {
                        // Returning false leaves the form unmarked, so the timer offers it again
                        // on later ticks.
                        if (!(form is EditOrDeleteForm))
                            return false;
                        // This pumps messages so the picture box has loaded its image before it is
                        // read.
                        Ui.Pump(100);
                        pictureShown = Ui.Field<PictureBox>(form, "mapPictureBox").Image != null;
                        form.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
                        return true;
                    }))
                    {
                        // Main blocks the UI thread until the start ends. The Dialogs timer still
                        // ticks inside the nested modal loops, which is how the dialogs get
                        // answered.
                        Program.Main(new[] { "MAP_LOCATION" });
                        Assert.True(pictureShown);
                        // Edit goes on to the splash, which ends at the licence; Delete ends the start.
                        Assert.Equal(button == "&Edit Map" ? 1 : 0, dialogs.Messages.Count(m => m.StartsWith("No valid license")));
                    }
                }
            });
            // A new TraToolkit reads the report from disk, so it sees what Delete wrote there.
            TraToolkit traTool = new TraToolkit(report);
            byte[] attachment;
            Assert.Equal("", traTool.GetImage("MAP_LOCATION"));
            Assert.False(traTool.TryReadAttachment("MAP_LOCATION", out attachment));
            Assert.True(File.Exists(Path.Combine(traTool.Config.PrivateDir, "Service.Mapping.settings.xml")));
        }

        [Fact]
        public void SettingsSurviveSaveAndANewStart()
        {
            TraConfig config = new TraToolkit(Ui.CopySampleReport()).Config;
            BranevikSettingsProvider settings = new BranevikSettingsProvider(config);
            settings.ScrubAddresses = false;
            settings.LabelScale = 3;
            settings.MarkupOpacity = 0.5;
            settings.RentalLabelBorderColor = Color.FromArgb(255, 10, 20, 30);
            settings.MapSize = new Size(640, 480);
            settings.LastWindowMaximized = true;
            settings.Save();

            // A second provider over the same config can only get these values from the saved
            // file.
            BranevikSettingsProvider reloaded = new BranevikSettingsProvider(config);
            Assert.False(reloaded.ScrubAddresses);
            Assert.Equal(3, reloaded.LabelScale);
            Assert.Equal(0.5, reloaded.MarkupOpacity);
            // The test compares ToArgb values because Color equality also compares name and
            // known-color state, not just the ARGB value.
            Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), reloaded.RentalLabelBorderColor.ToArgb());
            Assert.Equal(new Size(640, 480), reloaded.MapSize);
            Assert.True(reloaded.LastWindowMaximized);
            // ShowPriceOnLabels is never set above, so this checks that a value left unset reloads
            // as true.
            Assert.True(reloaded.ShowPriceOnLabels);
        }
    }
}

/*
 * Tests for the program's start-up, a failed map capture, address line formatting, and the two
 * geocoding dialogs. The UI tests run their bodies inside Ui.Run and reach private controls with
 * Ui.Field by field name, so renaming a control in a form breaks these tests. The dialog tests
 * create a Dialogs object whose callback receives each shown form, fills it in, presses a button
 * and returns true. While that object is in scope, its Messages are checked against the text the
 * forms showed. Settings go in through a TestSettingsProvider, which is read back afterwards to
 * see what the forms stored.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Service.Mapping.Forms;
using Service.Mapping.Lib;
using Xunit;

namespace Service.Mapping.Tests
{
    /// <summary>
    /// Service.Mapping.Forms: the test program's start, and the address rules the geocoder and its dialogs rest on.
    /// </summary>
    public class FormsTests
    {
        /// <summary>
        /// Program.Main runs the message loop and returns only when its form closes, so the checks
        /// run inside a WinForms Timer. Its Tick fires on the UI thread every 100 ms until the main
        /// form exists and its map reports IsReadyInitialized.
        /// </summary>
        [Fact]
        public void ProgramStartsTheMainFormFromTheTestSettingsAndTheMapBecomesReady()
        {
            Ui.Run(() =>
            {
                // The values are captured into locals because the assertions can only run after
                // Program.Main has returned.
                string title = null;
                bool mapReady = false, geocodeEnabled = false;
                Timer closer = new Timer { Interval = 100 };
                closer.Tick += (sender, e) =>
                {
                    MainForm form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
                    if (form != null && Ui.Field<BingMapControl>(form, "mapLayout").IsReadyInitialized)
                    {
                        // The timer is stopped first so that no further Tick can run while the
                        // form is closing.
                        closer.Stop();
                        title = form.Text;
                        mapReady = true;
                        geocodeEnabled = Ui.Field<Button>(form, "btnGeocode").Enabled;
                        form.Close();
                    }
                };
                closer.Start();
                // The arguments are the map page address, then the key; this call blocks until the
                // Tick handler closes the form.
                Program.Main(new[] { Ui.MapUrl, "test-key" });
                closer.Dispose();
                Assert.True(mapReady);
                Assert.Equal("Location Maps Test", title);
                Assert.True(geocodeEnabled);
            });
        }

        /// <summary>
        /// Waits until the thumbnail's refresh timer has stopped, then switches to the preferences
        /// tab so the map is no longer shown. It then forces three rounds of collection, finalizers
        /// and pumping. If a finalizer ended the process, none of the later assertions would be
        /// reached.
        /// </summary>
        [Fact]
        public void FailedMapCaptureLeavesNoGraphicsThatEndsTheProgramAtGarbageCollection()
        {
            Ui.Run(() =>
            {
                MainForm form = Ui.OpenMap();
                BingMapControl map = Ui.Field<BingMapControl>(form, "mapLayout");
                Ui.WaitFor(() => !Ui.Field<Timer>(Ui.Field<BingMapThumbnailControl>(form, "mapThumbnail"), "refreshTimer").Enabled);
                TabControl tabs = Ui.Field<TabControl>(form, "tcWorkspace");
                tabs.SelectedTab = Ui.Field<TabPage>(form, "tabPreferences");
                for (int i = 0; i < 3; i++)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Ui.Pump(100);
                }
                // The selected tab and the map's ready state are checked after the collections to
                // show that neither the form nor the map was disturbed.
                Assert.Equal("tabPreferences", tabs.SelectedTab.Name);
                Assert.True(map.IsReadyInitialized);
                // The test host swallows a finalizer's exception, so the sign checked here is that
                // the capture fails for the browser alone: a Graphics still holding its device
                // context fails in Dispose ("Object is busy") and is left to its finalizer.
                Assert.Throws<NotSupportedException>(() => map.CreateImage());
            });
        }

        /// <summary>
        /// FormattedLine2 puts a comma only between a city and a state that are both present, and a
        /// space before the ZIP only when something precedes it. Example: with no city, the result
        /// is "IL 62701", not ", IL 62701".
        /// </summary>
        [Fact]
        public void AddressLinesLeaveOutMissingPartsAndTheirSeparators()
        {
            Assert.Equal("Springfield, IL 62701", new StreetAddress("1 Main St", "Springfield", "IL", "62701", "US", 0, 0, "").FormattedLine2);
            Assert.Equal("IL 62701", new StreetAddress("1 Main St", "", "IL", "62701", "US", 0, 0, "").FormattedLine2);
            Assert.Equal("Springfield 62701", new StreetAddress("1 Main St", "Springfield", "", "62701", "US", 0, 0, "").FormattedLine2);
            Assert.Equal("Springfield, IL", new StreetAddress("1 Main St", "Springfield", "IL", "", "US", 0, 0, "").FormattedLine2);
            Assert.Equal("1 Main St\nSpringfield, IL 62701\nUS", new StreetAddress("1 Main St", "Springfield", "IL", "62701", "US", 0, 0, "").FormattedInternationalAddress);
            // An empty address still gives one "\n", so the separator between the two lines stays
            // even when both parts are empty.
            Assert.Equal("\n", new StreetAddress().FormattedFullAddress);
        }

        /// <summary>
        /// The source address has no city or ZIP, and two matches are offered. The loop runs with
        /// scrubbing on first, because the one-time guidance is expected on that pass and turns the
        /// setting off for the second pass.
        /// </summary>
        [Fact]
        public void SelectionDialogOffersReplaceOnlyWhenAddressesAreScrubbed()
        {
            Ui.Run(() =>
            {
                TestSettingsProvider settings = new TestSettingsProvider();
                MainForm main = Ui.OpenMap(settings);
                StreetAddress source = new StreetAddress("410 Lincoln Way", "", "IL", "", "", 0, 0, "");
                StreetAddress[] matches =
                {
                    new StreetAddress("410 Lincoln Way", "Springfield", "IL", "62701", "US", 39.8, -89.6, "Medium"),
                    new StreetAddress("410 Lincoln Way", "Chatham", "IL", "62629", "US", 39.6, -89.7, "Medium"),
                };
                foreach (bool scrub in new[] { true, false })
                {
                    // Changing the setting between passes is enough; the main form opened with
                    // these settings is shared by both passes.
                    settings.ScrubAddresses = scrub;
                    string button = null, instructions = null;
                    int selected = -1;
                    using (AddressSelectionForm dialog = new AddressSelectionForm())
                    using (Dialogs dialogs = new Dialogs(form =>
                    {
                        Button ok = Ui.Field<Button>(form, "btnOK");
                        button = ok.Text;
                        instructions = Ui.Field<Label>(form, "lblInstructions").Text;
                        selected = ((AddressSelectionForm)form).SelectedAddressIndex;
                        ok.PerformClick();
                        return true;
                    }))
                    {
                        // With scrubbing on, pressing the button reads "&Replace" and the dialog
                        // returns OK. With it off, the same button reads "&OK" and the dialog
                        // returns Ignore.
                        DialogResult result = dialog.ShowDialog(source, matches);
                        Assert.Equal(scrub ? DialogResult.OK : DialogResult.Ignore, result);
                        Assert.Equal(scrub ? "&Replace" : "&OK", button);
                        // The instructions quote the source address; with no city, the second line
                        // is just "IL".
                        Assert.Contains("410 Lincoln Way\nIL", instructions);
                        Assert.EndsWith("click " + button + ".", instructions);
                        // The first match is preselected when the dialog opens.
                        Assert.Equal(0, selected);
                        // The guidance on skipped addresses is shown the first time only.
                        Assert.Equal(scrub ? 1 : 0, dialogs.Messages.Count(m => m.StartsWith("If you choose to skip geocoding")));
                    }
                }
                // Showing the guidance once clears this flag in the settings.
                Assert.False(settings.ShowGuidanceForNonGeocodedLabels);
            });
        }

        /// <summary>
        /// The first pass edits the street before pressing Yes; the second pass accepts the match
        /// unchanged. Both passes go through the same dialog instance, so a leftover edit from the
        /// first pass would show up in the second.
        /// </summary>
        [Fact]
        public void EditDialogSavesTheEditsAndClearsConfidenceWhenAnyPartChanged()
        {
            Ui.Run(() =>
            {
                // One dialog serves every address, as the geocoder keeps it.
                using (AddressEditForm dialog = new AddressEditForm())
                {
                    foreach (bool streetEdited in new[] { true, false })
                    {
                        // The original misspells the city and shortens the ZIP; the result must
                        // carry the match's values, not these.
                        StreetAddress original = new StreetAddress("12 Oak", "Springfeld", "IL", "6270", "US", 0, 0, "");
                        StreetAddress match = new StreetAddress("12 Oak St", "Springfield", "IL", "62704", "US", 39.8, -89.6, "Medium");
                        using (new Dialogs(form =>
                        {
                            if (streetEdited)
                            {
                                Ui.Field<TextBox>(form, "txtAddress").Text = "12 Oak Street";
                                // Setting Text from code does not mark a TextBox as modified, so
                                // Modified is set here to look like a user edit.
                                Ui.Field<TextBox>(form, "txtAddress").Modified = true;
                            }
                            Ui.Field<Button>(form, "btnYes").PerformClick();
                            return true;
                        }))
                        {
                            Assert.Equal(DialogResult.OK, dialog.ShowDialog(original, match));
                        }
                        // The edits are written into the match object itself.
                        Assert.Equal(streetEdited ? "12 Oak Street" : "12 Oak St", match.Street);
                        Assert.Equal("Springfield", match.Locality);
                        // Any edited part clears the confidence, because it no longer describes
                        // the address.
                        Assert.Equal(streetEdited ? "" : "Medium", match.Confidence);
                    }
                }
            });
        }
    }
}

/*
 * Lets a user review a table of appraisal addresses (subject, comparables, listings and rentals),
 * geocode them, and place them as labels on an embedded map control, then copy or save the
 * rendered map as an image. The constructor stores the settings and map start-up data, wires the
 * address table's events and tags the controls. InitializeMap passes the URL, id and proxy to the
 * map control. When that control raises OnReady, HandleMapReady pushes the saved preferences into
 * the map, loads any saved map state over them, and then copies the map's state back into the
 * controls. Preference handlers write each change to the shared SettingsProvider, which is saved
 * when the form closes. Column-change events on the address table keep the group checkboxes, sales
 * caption radios and coordinate columns consistent while the user edits the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Data;
using Service.Mapping.Lib;
using Service.Mapping.Lib.Serialization;
using Service.Mapping.Forms.Properties;
using Math = System.Math;

namespace Service.Mapping.Forms
{
    /// <summary>
    /// A form for creating geographical maps for use in real-estate appraisals.
    /// </summary>
    [Description("A form for creating geographical maps for use in real-estate appraisals.")]
    public class MainForm : Form
    {
        /// <summary>
        /// Occurs when the Bing Silverlight control is ready for use.
        /// </summary>
        [Description("Occurs when the Bing Silverlight control is ready for use.")]
        public event EventHandler<OnReadyEventArgs> OnReady;


        #region Constants


        private const double MapScaleThumbnail = 0.2;
        /// <summary>
        /// Keys passed to SetMarkupProperty and GetMarkupProperty. They are the same strings the
        /// designer puts in the Tag of the markup color buttons, border-size combo and opacity box,
        /// so the handlers that send "(string)Tag" and the code that uses these constants address
        /// the same properties.
        /// </summary>
        internal class MarkupPropertyNames
        {
            public const string BorderSize = "BorderSize";
            public const string Opacity = "Opacity";
            public const string ForeColor = "ForeColor";
            public const string BackColor = "BackColor";
        }


        #endregion


        #region Fields


        /// <summary>
        /// Shared preference store. It is read when the map becomes ready, written by each
        /// preference handler, and saved in MainForm_FormClosed. It stays null when only the
        /// protected parameterless constructor runs.
        /// </summary>
        protected readonly SettingsProvider settings;

        /// <summary>
        /// Passed together with applicationId to the map control's Initialize call in
        /// InitializeMap.
        /// </summary>
        private readonly string applicationUrl;
        private readonly string applicationId;
        /// <summary>
        /// Serialized map state given to the constructor. When it is not null, HandleMapReady loads
        /// it into the map after the settings have been applied, so its values win over the stored
        /// preferences.
        /// </summary>
        private readonly string mapState;

        /// <summary>
        /// Container that owns the binding source and both timers created in InitializeComponent;
        /// Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.BindingSource bsrcAddresses;
        private System.Data.DataSet dsetLabels;
        private System.Windows.Forms.TabControl tcWorkspace;
        private System.Windows.Forms.TabPage tabAddresses;
        private System.Windows.Forms.DataGridView grdAddresses;
        private System.Windows.Forms.CheckBox chkRentals;
        private System.Windows.Forms.CheckBox chkListings;
        private System.Windows.Forms.CheckBox chkSales;
        private System.Windows.Forms.CheckBox chkSubjectOnly;
        private System.Windows.Forms.TabPage tabLayout;
        private System.Windows.Forms.TrackBar tbLabelSize;
        private System.Windows.Forms.Button btnTextRentals;
        private System.Windows.Forms.Button btnTextListings;
        private System.Windows.Forms.Button btnTextSales;
        private System.Windows.Forms.Button btnTextSubject;
        private System.Windows.Forms.Button btnOutlineRentals;
        private System.Windows.Forms.Button btnOutlineListings;
        private System.Windows.Forms.Button btnOutlineSales;
        private System.Windows.Forms.Label lblColorSubject;
        private System.Windows.Forms.Button btnOutlineSubject;
        private System.Windows.Forms.CheckBox chkShowPrices;
        private System.Windows.Forms.CheckBox chkShowProximity;
        private System.Windows.Forms.CheckBox chkShowAPN;
        private System.Windows.Forms.CheckBox chkShowThumbnails;
        private System.Windows.Forms.RadioButton radArrowLabels;
        private System.Windows.Forms.RadioButton radBalloonLabels;
        /// <summary>
        /// Row store for the grid, reached through bsrcAddresses. InitializeComponent makes ID the
        /// unique primary key, Type a short, Visible a bool, Latitude and Longitude doubles and
        /// Bitmap a byte array; the other columns keep the default string type. ID, Caption, Type
        /// and Visible do not accept DBNull.
        /// </summary>
        private System.Data.DataTable tblAddresses;
        private System.Windows.Forms.RadioButton radAerialView;
        private System.Windows.Forms.RadioButton radRoadView;
        private System.Windows.Forms.ColorDialog dlgColor;
        private System.Windows.Forms.Button btnUndo;
        private System.Windows.Forms.Panel pnlSalesCaptions;
        private System.Windows.Forms.RadioButton radUseSales;
        private System.Windows.Forms.RadioButton radUseComps;
        private System.Windows.Forms.SaveFileDialog dlgSaveFile;
        private System.Windows.Forms.DataGridViewCheckBoxColumn gridColumnVisible;
        private System.Windows.Forms.DataGridViewTextBoxColumn gridColumnCaption;
        private System.Windows.Forms.DataGridViewTextBoxColumn gridColumnAddress;
        private System.Windows.Forms.DataGridViewTextBoxColumn gridColumnLocality;
        private System.Windows.Forms.DataGridViewTextBoxColumn gridColumnAdminDistrict;
        private System.Windows.Forms.DataGridViewTextBoxColumn gridColumnPostalCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn gridColumnLatitude;
        private System.Windows.Forms.DataGridViewTextBoxColumn gridColumnLongitude;
        private System.Windows.Forms.DataGridViewTextBoxColumn gridColumnConfidence;
        protected System.Windows.Forms.Panel pnlRight;
        /// <summary>
        /// Fires 2000 ms after HandleCopyClick starts it; the tick stops it and does the clipboard
        /// copy, so each click copies once. saveFileTimer works the same way for saving to a file.
        /// </summary>
        private System.Windows.Forms.Timer clipboardTimer;
        private System.Windows.Forms.Timer saveFileTimer;
        private System.Windows.Forms.Button btnGeocode;
        private System.Windows.Forms.Panel busyContainingPanel;
        private System.Windows.Forms.Panel busyPanel;
        protected System.Windows.Forms.Label busyLabel;
        private Service.Mapping.Lib.BingMapThumbnailControl mapThumbnail;
        private System.Windows.Forms.Button btnBackRentals;
        private System.Windows.Forms.Button btnBackListings;
        private System.Windows.Forms.Button btnBackSales;
        private System.Windows.Forms.Button btnBackSubject;
        private System.Windows.Forms.CheckBox chkTransferProximities;
        private System.Windows.Forms.GroupBox grpBalloonOptions;
        protected Service.Mapping.Lib.BingMapControl mapLayout;
        protected System.Windows.Forms.TabPage tabPreferences;
        protected System.Windows.Forms.GroupBox grpTransferOptions;
        protected System.Windows.Forms.Panel pnlTransfer;
        protected System.Windows.Forms.Button btnSave;
        protected System.Windows.Forms.Button btnCopy;
        protected System.Windows.Forms.GroupBox grpGeocodeOptions;
        protected System.Windows.Forms.CheckBox chkScrubAddresses;
        protected System.Windows.Forms.Panel pnlMapControls;
        private System.Windows.Forms.Panel pnlMarkup;
        private System.Windows.Forms.ToolStripButton toolStripButtonMarkupPolygon;
        private System.Windows.Forms.ToolStripButton toolStripButtonMarkupEraser;
        private System.Windows.Forms.ProgressBar busyProgressBar;
        private System.Windows.Forms.ToolStrip toolStripMarkup;
        private System.Windows.Forms.GroupBox grpMarkupOptions;
        private System.Windows.Forms.Label lblMarkupOpacity;
        private System.Windows.Forms.Button btnBackMarkups;
        private System.Windows.Forms.Button btnOutlineMarkups;
        private System.Windows.Forms.Label lblColorMarkups;
        private System.Windows.Forms.ComboBox cmboMarkupBorderSize;
        private System.Windows.Forms.Label lblMarkupBorderSize;
        private System.Windows.Forms.NumericUpDown numMarkupOpacity;
        private System.Windows.Forms.Label lblStatus;

        #endregion


        #region Properties


        /// <summary>
        /// Together with LabelScaleTick this maps a LabelScale value n to the map's label scale 0.6
        /// + 0.1 * n, so n = 2 gives 0.8. Derived forms can override both to change the range; the
        /// reverse mapping in SynchronizeUiWithMapState and SynchronizeSettingsProviderWithMapState
        /// uses the same pair.
        /// </summary>
        protected virtual double LabelScaleBase
        {
            get { return 0.6; }
        }

        protected virtual double LabelScaleTick
        {
            get { return 0.1; }
        }
        
        /// <summary>
        /// Passes straight through to the map control, so getting and setting it only work once
        /// mapLayout exists.
        /// </summary>
        public virtual Size MapSize
        {
            get { return this.mapLayout.MapSize; }
            set { this.mapLayout.MapSize = value; }
        }

        /// <summary>
        /// Gets the addresses table.
        /// </summary>
        [Description("Gets the addresses table.")]
        public DataTable AddressesTable
        {
            // The table the grid is bound to. Rows added by callers raise the handlers that the
            // constructor wires, so the checkbox and coordinate rules below apply to them as well.
            get { return this.tblAddresses; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the map controls can respond to user interaction.
        /// </summary>
        [Description("Gets or sets a value indicating whether the map controls can respond to user interaction.")]
        protected bool EnableMapControls
        {
            // The getter reports true only when both panels are enabled; the Geocode button, which
            // the setter also switches, is not part of the result.
            get { return this.pnlMapControls.Enabled & this.pnlRight.Enabled; }
            set
            {
                this.btnGeocode.Enabled = value;
                this.pnlMapControls.Enabled = value;
                this.pnlRight.Enabled = value;
            }
        }

        /// <summary>
        /// The getter reports only the tab control's Enabled flag. The setter toggles the whole tab
        /// control and shows the busy overlay, which sits on the Map tab, whenever input is
        /// disabled.
        /// </summary>
        public bool UserInputEnabled
        {
            get { return this.tcWorkspace.Enabled; }
            set
            {
                bool state = value;
                this.tcWorkspace.Enabled = state;
                this.busyContainingPanel.Visible = !state;

                if (state)
                {
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    // Sends an empty tool name to the map, as the Escape key does, so no markup
                    // tool stays selected while the form is busy.
                    this.mapLayout.SetMarkupTool(string.Empty);
                    this.Cursor = Cursors.WaitCursor;
                }
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the map layout tab is visible.
        /// </summary>
        [Description("Gets or sets a value indicating whether the map layout tab is visible.")]
        protected bool MapLayoutVisible
        {
            set
            {
                // Checking membership first keeps Add from inserting the page twice and skips
                // Remove when the page is already gone. A removed page is not disposed; Dispose
                // handles it.
                bool visible = this.tcWorkspace.TabPages.Contains(this.tabLayout);
                if (value)
                {
                    if (!visible)
                        this.tcWorkspace.TabPages.Add(this.tabLayout);
                }
                else if (visible)
                {
                    this.tcWorkspace.TabPages.Remove(this.tabLayout);
                }
            }
        }

        /// <summary>
        /// Gets the SettingsProvider that provides access to configuration settings for the application.
        /// </summary>
        [Description("Gets the SettingsProvider that provides access to configuration settings for the application.")]
        public SettingsProvider SettingsProvider
        {
            get { return this.settings; }
        }
        

        #endregion


        #region Constructors


        /// <summary>
        /// Initializes a new instance of the main form.
        /// </summary>
        [Description("Initializes a new instance of the main form.")]
        public MainForm(SettingsProvider settingsValue, string applicationUrl, string applicationId, string mapState)
            : this()
        {
            this.settings = settingsValue;
            this.applicationUrl = applicationUrl;
            this.mapState = mapState;
            this.applicationId = applicationId;

            // Setting Checked from code does not raise the Click handlers, so loading these values
            // does not write them back to the settings.
            this.chkScrubAddresses.Checked = this.settings.ScrubAddresses;
            this.chkTransferProximities.Checked = this.settings.TransferProximities;

            this.Text = this.settings.ApplicationName;

            //Connect the thumbnail in the upper right corner of the form to the map control
            this.mapThumbnail.MapControl = this.mapLayout;

            //Prevent users from clicking stuff until the Silverlight control initialization is complete
            EnableMapControls = false;

            //Hide the layout tab until the map has been created.
            MapLayoutVisible = false;

            // These subscriptions exist before any caller fills the table, so every later edit
            // runs the group-checkbox, caption and coordinate rules.
            tblAddresses.ColumnChanged += new DataColumnChangeEventHandler(this.HandleAddressColumnChanged);
            tblAddresses.ColumnChanging += new DataColumnChangeEventHandler(this.HandleAddressColumnChanging);
            tblAddresses.TableNewRow += new DataTableNewRowEventHandler(this.HandleAddressTableNewRow);

            // The designer gives these checkboxes string tags; they are replaced by the numeric
            // type values because HandleAddressGroupClick appends the Tag directly to a "[type] =
            // " filter.
            this.chkSubjectOnly.Tag = (int)AddressType.Subject;
            this.chkSales.Tag = (int)AddressType.Comparable;
            this.chkListings.Tag = (int)AddressType.Listing;
            this.chkRentals.Tag = (int)AddressType.Rental;

            // The color buttons carry the enum value itself, because HandleOutlineColorClick,
            // HandleTextColorClick and HandleBackColorClick act only when "Tag is AddressType".
            this.btnOutlineSubject.Tag = AddressType.Subject;
            this.btnOutlineSales.Tag = AddressType.Comparable;
            this.btnOutlineListings.Tag = AddressType.Listing;
            this.btnOutlineRentals.Tag = AddressType.Rental;

            this.btnTextSubject.Tag = AddressType.Subject;
            this.btnTextSales.Tag = AddressType.Comparable;
            this.btnTextListings.Tag = AddressType.Listing;
            this.btnTextRentals.Tag = AddressType.Rental;

            this.btnBackSubject.Tag = AddressType.Subject;
            this.btnBackSales.Tag = AddressType.Comparable;
            this.btnBackListings.Tag = AddressType.Listing;
            this.btnBackRentals.Tag = AddressType.Rental;
        }

        /// <summary>
        /// Used by the public constructor and by derived forms. It builds only the controls;
        /// settings, URL, id and map state stay unset.
        /// </summary>
        protected MainForm()
        {
            this.InitializeComponents();
        }


        #endregion


        #region Public methods

        /// <summary>
        /// Reads settings.Proxy, so it needs the public constructor. Controls stay disabled until
        /// the map control raises OnReady or OnLoadingError.
        /// </summary>
        public void InitializeMap()
        {
            IWebProxy proxy = this.settings.Proxy;
            this.mapLayout.Initialize(this.applicationUrl, this.applicationId, proxy);
        }


        #endregion


        #region Event handlers


        /// <summary>
        /// The button's Tag is the markup property name ("ForeColor" or "BackColor"). The chosen
        /// color is sent as its ARGB integer in decimal text; opaque black, for example, is sent as
        /// "-16777216". The button's BackColor serves as the swatch, and
        /// SynchronizeSettingsProviderWithMapState reads it back.
        /// </summary>
        private void btnColorMarkups_Click(object sender, EventArgs e)
        {
            if (sender is Button)
            {
                Button button = sender as Button;
                if (this.dlgColor.ShowDialog(button) == DialogResult.OK)
                {
                    button.BackColor = dlgColor.Color;
                    this.mapLayout.SetMarkupProperty((string)button.Tag, button.BackColor.ToArgb().ToString());
                }
            }
        }

        /// <summary>
        /// The combo is owner-drawn, so each item's text ("1", "2" or "3") is parsed as a pen width
        /// and drawn as a black horizontal line inset 4 pixels on each side. For bounds with Top 20
        /// and Height 15, the line runs at y = 20 + 7 = 27.
        /// </summary>
        private void cmboMarkupBorderSize_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox picker = sender as ComboBox;

                e.DrawBackground();
                // Clipping to the item bounds keeps a wide pen from painting over the neighboring
                // items.
                e.Graphics.SetClip(e.Bounds);
                // An index of -1 means there is no item to draw, so only the background is
                // painted.
                if (e.Index >= 0)
                {
                    int width = int.Parse(picker.Items[e.Index].ToString());
                    int middle = e.Bounds.Height / 2 + e.Bounds.Top;
                    Point startingPoint = new Point(e.Bounds.Left + 4, middle);
                    Point endingPoint = new Point(e.Bounds.Right - 4, middle);
                    Pen pen = new Pen(Color.Black, width);
                    e.Graphics.DrawLine(pen, startingPoint, endingPoint);
                    pen.Dispose();
                }
            }
        }

        /// <summary>
        /// The Tag is "BorderSize", and the selected item's text is sent unchanged. Setting
        /// SelectedIndex in code also raises this event, so the synchronize methods resend the
        /// value here.
        /// </summary>
        private void cmboMarkupBorderSize_SelectedValueChanged(object sender, EventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox comboBox = sender as ComboBox;
                this.mapLayout.SetMarkupProperty((string)comboBox.Tag, comboBox.SelectedItem.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                    this.components.Dispose();

                // The layout tab can be removed from the tab control by MapLayoutVisible. A
                // removed page is no longer a child of the form, so base.Dispose would not reach
                // it; it is disposed explicitly.
                this.tabLayout.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called from OnShown. Setting Checked does not raise Click, so the handler is called
        /// directly. That renames the comparable captions and writes UseCompForSalesCaptions back
        /// to the settings.
        /// </summary>
        private void InitializeUseSalesCaptionRadioButtons()
        {
            if (settings.UseCompForSalesCaptions)
            {
                radUseComps.Checked = true;
                HandleSalesCaptionClick(radUseComps, new EventArgs());
            }
            else
            {
                radUseSales.Checked = true;
                HandleSalesCaptionClick(radUseSales, new EventArgs());
            }
        }

        /// <summary>
        /// Renders the map, copies it into a new 24-bit RGB bitmap, which drops any alpha channel,
        /// and disposes the intermediate image even when the copy throws. The caller owns and must
        /// dispose the returned bitmap.
        /// </summary>
        protected Image GetMapImage()
        {
            Bitmap bitmap = null;

            Image mapImage = null;
            try
            {
                mapImage = this.mapLayout.CreateImage();
                bitmap = ConvertImageToBitmap(mapImage, PixelFormat.Format24bppRgb);
            }
            finally
            {
                if (mapImage != null)
                    mapImage.Dispose();
            }

            return bitmap;
        }

        protected string GetMapXml()
        {
            return this.mapLayout.SaveMap();
        }

        /// <summary>
        /// The order matters: the table is updated from the newly loaded labels before the controls
        /// are updated from the map's display settings.
        /// </summary>
        protected void SetMapXml(string xml)
        {
            this.mapLayout.LoadMap(xml);
            SynchronizeAddressesWithMapState();
            SynchronizeUiWithMapState();
        }

        protected List<SerializableLabelManagerState> GetMapLocationData()
        {
            return this.mapLayout.GetLocationData();
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Creates a bitmap of the same pixel width and height in the requested format and draws
        /// the image at the origin. If anything throws, the partly built bitmap is disposed before
        /// the exception is rethrown; the Graphics object is always disposed.
        /// </summary>
        private Bitmap ConvertImageToBitmap(Image image, PixelFormat format)
        {
            Bitmap bitmap = null;
            Graphics g = null;

            try
            {
                bitmap = new Bitmap(image.Width, image.Height, format);
                g = Graphics.FromImage(bitmap);

                g.DrawImage(image, new Point(0, 0));
            }
            catch(Exception)
            {
                if (bitmap != null)
                    bitmap.Dispose();

                throw;
            }
            finally
            {
                if (g != null)
                    g.Dispose();
            }

            return bitmap;
        }

        /// <summary>
        /// RefreshLabels calls this twice for each visible row. The flag picks the pass: a row gets
        /// a positioned label in the geocoded pass, or an upper-right label in the other pass, and
        /// nothing in the pass that does not match. A row counts as geocoded only when both
        /// coordinates are nonzero, and DBNull reads as 0, so an exact 0 in either coordinate
        /// places the row in the upper-right pass.
        /// </summary>
        private void CreateLabel(DataRow row, int addressIndex, bool createGeocodedLabels)
        {
            Bitmap bitmap = null;

            try
            {
                StreetAddress address = GetRowAddress(row);
                bool isGeocoded = (address.Latitude != 0d) && (address.Longitude != 0d);

                if (createGeocodedLabels == isGeocoded)
                {
                    // DBNull values become empty strings, and Type becomes 0, so a partly filled
                    // row still produces a label.
                    string key = row["ID"] != DBNull.Value ? (string)row["ID"] : string.Empty;
                    AddressType type = (AddressType)(row["Type"] != DBNull.Value ? (short)row["Type"] : 0);
                    string caption = row["Caption"] != DBNull.Value ? (string)row["Caption"] : string.Empty;
                    string information = row["Information"] != DBNull.Value ? (string)row["Information"] : string.Empty;
                    string priceText, apn;
                    // For every type but the subject, the Information text is the price. For the
                    // subject it goes on the APN line, and the other line stays empty.
                    if (type != AddressType.Subject)
                    {
                        priceText = information;
                        apn = String.Empty;
                    }
                    else{
                        priceText = String.Empty;
                        apn = information;
                    }
                    // Null or empty bytes mean no thumbnail. Bytes that GDI+ cannot decode raise
                    // an error naming the row's caption, which the calling handler shows to the
                    // user.
                    byte[] bitmapData = row["Bitmap"] != DBNull.Value ? (byte[])row["Bitmap"] : null;

                    if (bitmapData != null && bitmapData.Length != 0)
                    {
                        using (MemoryStream s = new MemoryStream(bitmapData))
                        {
                            try { bitmap = new Bitmap(s); }
                            catch { throw new Exception(String.Format("The photo for {0} could not be loaded.", caption)); }
                        }
                    }

                    // Positioned labels get longitude and latitude. Upper-right labels carry the
                    // same text and thumbnail but no position. In both cases the thumbnail is
                    // disposed in the finally block once the map call returns.
                    if (isGeocoded)
                    {
                        this.mapLayout.CreateLabel(
                            addressType: type,
                            addressIndex: addressIndex,
                            formId: key,
                            longitude: address.Longitude,
                            latitude: address.Latitude,
                            title: caption,
                            line1: address.FormattedLine1,
                            line2: address.FormattedLine2,
                            assessorsParcelNumber: apn,
                            price: priceText,
                            thumbnailImage: bitmap);
                    }
                    else
                    {
                        this.mapLayout.CreateUpperRightLabel(
                            addressType: type,
                            addressIndex: addressIndex,
                            formId: key,
                            title: caption,
                            line1: address.FormattedLine1,
                            line2: address.FormattedLine2,
                            assessorsParcelNumber: apn,
                            price: priceText,
                            thumbnailImage: bitmap);
                    }
                }
            }
            finally
            {
                if (bitmap != null)
                    bitmap.Dispose();
            }
        }

        /// <summary>
        /// Builds a DataTable sort expression that matches the grid's current sort, so geocoding
        /// walks the rows in the order the user sees. With no sorted column it sorts by Type; for
        /// example, a descending sort on Caption gives "[Caption] DESC", and SortOrder.None counts
        /// as ascending.
        /// </summary>
        private string GetAddressGridSortString()
        {
            string gridSortField;
            if (this.grdAddresses.SortedColumn == null)
            {
                gridSortField = "Type";
            }
            else
            {
                gridSortField = this.grdAddresses.SortedColumn.DataPropertyName;
            }

            string gridSortDirection;
            if (this.grdAddresses.SortOrder == SortOrder.Descending)
            {
                gridSortDirection = "DESC";
            }
            else
            {
                gridSortDirection = "ASC";
            }

            string gridSortString = string.Format("[{0}] {1}", gridSortField, gridSortDirection);
            return gridSortString;
        }

        /// <summary>
        /// Maps each of the four label types to its visibility checkbox. Any other value returns
        /// null, and RefreshAddressGroupCheckboxes skips the checkbox update in that case.
        /// </summary>
        private CheckBox GetAddressTypeCheckbox(AddressType type)
        {
            switch (type)
            {
                case AddressType.Subject: return chkSubjectOnly;
                case AddressType.Comparable: return chkSales;
                case AddressType.Listing: return chkListings;
                case AddressType.Rental: return chkRentals;
                default: return null;
            }
        }

        /// <summary>
        /// Creates a StreetAddress object from a data row.
        /// </summary>
        private StreetAddress GetRowAddress(DataRow row)
        {
            // DBNull text becomes an empty string and DBNull coordinates become 0, which
            // GeocodeAddresses and CreateLabel both treat as not located.
            StreetAddress address = new StreetAddress()
            {
                Street = row["Address"] != DBNull.Value ? (string)row["Address"] : string.Empty,
                Locality = row["Locality"] != DBNull.Value ? (string)row["Locality"] : string.Empty,
                AdminDistrict = row["AdminDistrict"] != DBNull.Value ? (string)row["AdminDistrict"] : string.Empty,
                PostalCode = row["PostalCode"] != DBNull.Value ? (string)row["PostalCode"] : string.Empty,
                Country = row["Country"] != DBNull.Value ? (string)row["Country"] : string.Empty,
                Latitude = row["Latitude"] != DBNull.Value ? (double)row["Latitude"] : 0d,
                Longitude = row["Longitude"] != DBNull.Value ? (double)row["Longitude"] : 0d,
            };
            return address;
        }

        /// <summary>
        /// Gets the coordinates of each address in the table.
        /// </summary>
        private void GeocodeAddresses()
        {
            // The map control's session id is passed with each lookup. The locator is disposed by
            // the using block even if a lookup throws, and a throw leaves later rows without
            // coordinates.
            string sessionId = this.mapLayout.SessionId;
            using (BingGeoLocator locator = new BingGeoLocator(this.settings.Proxy))
            {
                // An empty filter selects every row, and the second argument sorts them like the
                // grid.
                foreach (DataRow row in tblAddresses.Select(string.Empty, GetAddressGridSortString()))
                {
                    StreetAddress address = GetRowAddress(row);
                    // Only rows with a missing or zero coordinate are looked up, so pressing the
                    // button again after a partial run only retries the remaining rows.
                    if (address.Latitude == 0.0 || address.Longitude == 0.0)
                    {
                        address = locator.LocateAddress(address, sessionId);

                        if (this.settings.ScrubAddresses)
                        {
                            // The order of these writes matters. Writing an address column runs
                            // HandleAddressColumnChanging, which clears Latitude and Longitude, so
                            // the coordinates must be written after all address parts. Writing a
                            // coordinate can clear Confidence, so Confidence is written last.
                            row["Address"] = address.Street;
                            row["Locality"] = address.Locality;
                            row["AdminDistrict"] = address.AdminDistrict;
                            row["PostalCode"] = address.PostalCode;
                            row["Country"] = address.Country;
                            row["Latitude"] = address.Latitude;
                            row["Longitude"] = address.Longitude;
                            row["Confidence"] = address.Confidence;
                        }
                        else
                        {
                            // When addresses are not rewritten, only the coordinates are stored,
                            // and Confidence is left as an empty string.
                            row["Latitude"] = address.Latitude;
                            row["Longitude"] = address.Longitude;
                            row["Confidence"] = string.Empty;
                        }

                        // Marks the row unchanged so the located values become its current
                        // version.
                        row.AcceptChanges();
                    }
                }
            }
        }

        /// <summary>
        /// The trackbar's range is 1 to 3, so values from the UI always map. The stored settings
        /// value also passes through here in SynchronizeMapStateWithSettingsProvider, where any
        /// other number throws.
        /// </summary>
        private LabelScale CalculateLabelScale(int trackbarValue)
        {
            if (trackbarValue == 1)
                return LabelScale.Small;
            else if (trackbarValue == 2)
                return LabelScale.Medium;
            else if (trackbarValue == 3)
                return LabelScale.Large;

            throw new ArgumentException("The value must be 1, 2, or 3.", "trackbarValue");
        }

        /// <summary>
        /// Inverse of CalculateLabelScale, used to turn the map's scale back into a trackbar
        /// position and into the value stored in settings.
        /// </summary>
        private int CalculateLabelScaleTrackBarValue(LabelScale labelScale)
        {
            if (labelScale == LabelScale.Small)
                return 1;
            else if (labelScale == LabelScale.Medium)
                return 2;
            else if (labelScale == LabelScale.Large)
                return 3;

            throw new ArgumentException("The value is not supported.", "labelScale");
        }

        private void HandleAddressColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            try
            {
                // A Visible edit can change whether a group is all, none or partly shown, so the
                // group checkboxes are recomputed.
                if (e.Column.ColumnName == "Visible")
                {
                    RefreshAddressGroupCheckboxes();
                }
                else if ((e.Column.ColumnName == "Caption") && ((short)e.Row["Type"] == (int)AddressType.Comparable))
                {
                    RefreshSalesCaptionButtons();
                }

            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Runs before the new value is stored. An edit to any address part clears both coordinates
        /// so the next geocode pass looks the row up again. Clearing a coordinate raises this event
        /// again for Latitude or Longitude, and that nested call goes through the second branch.
        /// </summary>
        private void HandleAddressColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            try
            {
                // The test finds the column name inside a comma-separated list, so "Locality"
                // matches at its position and a name that is not in the list returns -1.
                if ("Address,Locality,AdminDistrict,PostalCode,Country".IndexOf(e.Column.ColumnName) >= 0)
                {
                    e.Row["Latitude"] = DBNull.Value;
                    e.Row["Longitude"] = DBNull.Value;
                }
                else if ("Latitude,Longitude".IndexOf(e.Column.ColumnName) >= 0)
                {
                    // DBNull reads as 0 on both sides, so clearing an already empty coordinate is
                    // not a change. For example, with Latitude 34.1, editing Address sets Latitude
                    // to DBNull; the nested call sees 34.1 become 0 and clears Confidence.
                    double oldCoordinate = e.Row[e.Column] != DBNull.Value ? (double)e.Row[e.Column] : 0d;
                    double newCoordinate = e.ProposedValue != DBNull.Value ? (double)e.ProposedValue : 0d;

                    if (newCoordinate != oldCoordinate)
                    {
                        e.Row["Confidence"] = DBNull.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Recomputes the group checkboxes whenever the table reports a new row.
        /// </summary>
        private void HandleAddressTableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            try
            {
                RefreshAddressGroupCheckboxes();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// A checkbox cell normally keeps its value until the cell loses focus. Committing as soon
        /// as the cell turns dirty makes a click in the Map column update Visible at once, so the
        /// group checkboxes follow immediately.
        /// </summary>
        private void HandleAddressGridCurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                if(sender is DataGridView)
                {
                    DataGridView gridAddresses = sender as DataGridView;
                    if (gridAddresses.IsCurrentCellDirty)
                    {
                        gridAddresses.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// A cell holding invalid data may not leave edit mode, so the value of the cell
        /// is cleared when the grid reports a data error.
        /// </summary>
        private void HandleAddressGridDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            if(sender is DataGridView)
            {
                DataGridView gridAddresses = sender as DataGridView;
                gridAddresses.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = DBNull.Value;
                e.Cancel = false;
            }
        }

        /// <summary>
        /// The checkbox Tag holds the numeric type from the constructor, so the filter reads
        /// "[type] = " followed by that number. Each Visible write raises
        /// HandleAddressColumnChanged, which recomputes every group checkbox, including this one.
        /// </summary>
        private void HandleAddressGroupClick(object sender, EventArgs e)
        {
            try
            {
                if (sender is CheckBox)
                {
                    CheckBox checkBox = sender as CheckBox;
                    bool state = checkBox.Checked;
                    foreach (DataRow row in tblAddresses.Select("[type] = " + checkBox.Tag.ToString()))
                        row["Visible"] = state;
                    // Turning a group on also forces all subject rows visible, so the subject
                    // stays on the map beside the group being shown.
                    if (state)
                    {
                        //If we change from unchecked to checked, leave the subject labels checked.
                        foreach(DataRow row in tblAddresses.Select("[type] = " + ((int)AddressType.Subject).ToString() ))
                            row["Visible"] = true;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Only shows the busy overlay and starts the timer. The copy itself runs on the tick,
        /// after the message loop has had a chance to show the overlay. If starting fails, input is
        /// enabled again here.
        /// </summary>
        private void HandleCopyClick(object sender, EventArgs e)
        {
            try
            {
                this.busyLabel.Text = "Copying the image to the clipboard.  Please wait.";
                this.UserInputEnabled = false;
                this.clipboardTimer.Start();
            }
            catch (Exception ex)
            {
                HandleException(ex);
                UserInputEnabled = true;
            }
        }

        private void HandleClipboardTimerTick(object sender, EventArgs e)
        {
            try
            {
                // Stopping first makes the tick run once per click.
                this.clipboardTimer.Stop();
                // The clipboard takes a copy of the image, so the map image is disposed after.
                using (Image mapImage = GetMapImage())
                {
                    Clipboard.SetImage(mapImage);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                this.UserInputEnabled = true;
            }
        }

        /// <summary>
        /// The inner finally enables input again before the outer catch shows any error, so the
        /// message box is not shown over a disabled form.
        /// </summary>
        private void HandleGeocodeButtonClicked(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    this.busyLabel.Text = "Geocoding addresses.  Please wait.";
                    this.UserInputEnabled = false;

                    this.GeocodeAddresses();

                    // On success the layout tab is shown, the labels are rebuilt from every
                    // visible row, and the Map tab is selected. The button caption then changes
                    // because later clicks only rebuild labels for rows that are already located.
                    MapLayoutVisible = true;
                    RefreshLabels();

                    tcWorkspace.SelectedTab = tabLayout;
                    btnGeocode.Text = "&Update Labels";
                }
                finally
                {
                    this.UserInputEnabled = true;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// The settings keep the trackbar position from 1 to 3, not the map scale. The scale sent
        /// to the map is LabelScaleBase + LabelScaleTick times the enum value.
        /// </summary>
        private void HandleLabelSizeScroll(object sender, EventArgs e)
        {
            try
            {
                if (sender is TrackBar)
                {
                    TrackBar trackBar = sender as TrackBar;
                    LabelScale labelScale = CalculateLabelScale(trackBar.Value);
                    this.mapLayout.SetLabelScale(LabelScaleBase + LabelScaleTick * (int)labelScale);
                    settings.LabelScale = trackBar.Value;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void HandleLabelTypeClick(object sender, EventArgs e)
        {
            try
            {
                // The sender tells which radio button was clicked. The balloon option checkboxes
                // only apply to balloon labels, so their group is disabled while arrows are
                // chosen. SynchronizeUiWithMapState also calls this directly.
                bool state = (sender == this.radArrowLabels);
                this.grpBalloonOptions.Enabled = !state;
                this.mapLayout.SetUsingArrowLabels(state);
                settings.UseArrowLabels = state;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// On error the controls stay disabled and DialogResult becomes Abort, which closes the
        /// form if it was shown modally. On success the saved preferences go to the map first, any
        /// saved map state is loaded over them, and the controls are then read back from the map.
        /// The OnReady event is forwarded to subscribers in both cases.
        /// </summary>
        private void HandleMapReady(object sender, OnReadyEventArgs e)
        {
            try
            {
                if (e.HasError)
                {
                    MessageBox.Show(String.Format("An error occurred during initialization:{0}{0}{1}", Environment.NewLine, e.Error), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    this.EnableMapControls = false;
                    this.DialogResult = DialogResult.Abort;
                }
                else
                {
                    EnableMapControls = true;
                    SynchronizeMapStateWithSettingsProvider(this.settings);

                    // A saved state already has labels, so the table is updated from them and the
                    // Map tab is shown without geocoding.
                    if (this.mapState != null)
                    {
                        this.mapLayout.LoadMap(this.mapState);
                        SynchronizeAddressesWithMapState();
                        MapLayoutVisible = true;
                        this.tcWorkspace.SelectedTab = this.tabLayout;
                        this.btnGeocode.Text = "&Update Labels";
                    }

                    SynchronizeUiWithMapState();
                }

                if (OnReady != null)
                    OnReady(this, e);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Leaves the form unusable for mapping: the layout tab is hidden, geocoding is disabled,
        /// and DialogResult becomes Abort before the message box is shown.
        /// </summary>
        private void HandleLoadingError(object sender, OnLoadingErrorEventArgs e)
        {
            MapLayoutVisible = false;
            btnGeocode.Enabled = false;
            this.DialogResult = DialogResult.Abort;

            string message = String.Format("An error occurred while loading the map control:{0}{0}{1}", Environment.NewLine, e.ErrorMessage);

            MessageBox.Show(Form.ActiveForm, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// The dialog opens on the button's current color, and the button's BackColor then holds
        /// the chosen color. The color goes to the map for that label type and to the matching
        /// settings entry; a Tag outside the four types updates only the map.
        /// </summary>
        private void HandleOutlineColorClick(object sender, EventArgs e)
        {
            try
            {
                if (sender is Control)
                {
                    Control button = sender as Control;
                    if (button.Tag is AddressType)
                    {
                        dlgColor.Color = button.BackColor;
                        if (dlgColor.ShowDialog(button) == DialogResult.OK)
                        {
                            button.BackColor = dlgColor.Color;
                            this.mapLayout.SetLabelBorderColor((AddressType)(button.Tag), button.BackColor);

                            switch ((AddressType)(button.Tag))
                            {
                                case AddressType.Subject:
                                    settings.SubjectLabelBorderColor = button.BackColor;
                                    break;
                                case AddressType.Comparable:
                                    settings.ComparableLabelBorderColor = button.BackColor;
                                    break;
                                case AddressType.Listing:
                                    settings.ListingLabelBorderColor = button.BackColor;
                                    break;
                                case AddressType.Rental:
                                    settings.RentalLabelBorderColor = button.BackColor;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Asks the map control to turn the bird's-eye view one step to the right.
        /// </summary>
        private void HandleRotateClick(object sender, EventArgs e)
        {
            try
            {
                mapLayout.BirdsEyeRotateRight();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Renames every Comparable row's caption to the clicked radio's Tag ("Sale" or "Comp"), a
        /// space and the caption's trailing digits. For example, "Comp 12" becomes "Sale 12" and
        /// "Sale12" becomes "Comp 12". A caption with no trailing digits uses its position in the
        /// selection plus one, so the third row, "Sales", becomes "Sale 3".
        /// </summary>
        private void HandleSalesCaptionClick(object sender, EventArgs e)
        {
            try
            {
                if (sender is Control)
                {
                    Control control = sender as Control;

                    DataRow[] rows = tblAddresses.Select("[type] = " + ((int)Service.Mapping.Lib.Serialization.AddressType.Comparable).ToString());

                    string sPhrase, sNumber;
                    for (int i = 0; i < rows.Length; i++)
                    {
                        sPhrase = rows[i]["Caption"].ToString();

                        // Extract numeric suffix, if one exists.
                        sNumber = string.Empty;
                        // Walks backward from the end and stops at the first character that is not
                        // a digit, prepending each digit to keep the original order.
                        for (int j = sPhrase.Length - 1; j > -1; j--)
                        {
                            if (!char.IsDigit(sPhrase[j]))
                                break;

                            sNumber = sPhrase[j].ToString() + sNumber;
                        }

                        if (sNumber == string.Empty)
                            sNumber = (i + 1).ToString();

                        // Each caption write raises HandleAddressColumnChanged, which recomputes
                        // which radio is checked from the new captions.
                        rows[i]["Caption"] = control.Tag.ToString() + " " + sNumber;
                    }

                    // Accepts every pending change in the table, not only the caption edits.
                    tblAddresses.AcceptChanges();
                    // The setting is read from radUseComps after the captions change, so callers
                    // must set the radio's Checked state before calling, as
                    // InitializeUseSalesCaptionRadioButtons does.
                    bool useComp = radUseComps.Checked;
                    settings.UseCompForSalesCaptions = useComp;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// The dialog's result is not used here. Saving starts from the FileOk event, which only
        /// fires when the user confirms a file name.
        /// </summary>
        private void HandleSaveClick(object sender, EventArgs e)
        {
            try
            {
                this.dlgSaveFile.ShowDialog(this);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// FileOk is raised while the dialog is still open. The save is deferred to saveFileTimer
        /// so it runs after the dialog closes and the busy overlay is visible.
        /// </summary>
        private void HandleSaveFileOk(object sender, CancelEventArgs e)
        {
            try
            {
                if (!e.Cancel)
                {
                    this.busyLabel.Text = "Saving the map image.  Please wait.";
                    this.UserInputEnabled = false;
                    this.saveFileTimer.Start();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                this.UserInputEnabled = true;
            }
        }

        private void HandleSaveFileTimerTick(object sender, EventArgs e)
        {
            try
            {
                this.saveFileTimer.Stop();

                ImageFormat format;
                // FilterIndex is 1-based and follows the filter string's order: 1 is BMP, 2 is
                // JPEG, and 3 or any other value is PNG. The format comes from this index, not
                // from the extension typed in the file name.
                switch (dlgSaveFile.FilterIndex)
                {
                    case 1:
                        format = ImageFormat.Bmp;
                        break;
                    case 2:
                        format = ImageFormat.Jpeg;
                        break;
                    default:
                        format = ImageFormat.Png;
                        break;
                }

                Image image = null;
                try
                {
                    image = GetMapImage();
                    image.Save(dlgSaveFile.FileName, format);
                }
                finally
                {
                    if (image != null)
                        image.Dispose();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                this.UserInputEnabled = true;
            }
        }

        /// <summary>
        /// Only stores the choice. GeocodeAddresses reads it on the next run to decide whether
        /// located addresses replace the typed ones.
        /// </summary>
        private void HandleScrubAddressesCheckboxClick(object sender, EventArgs e)
        {
            if (sender is CheckBox)
            {
                bool state = (sender as CheckBox).Checked;
                this.settings.ScrubAddresses = state;
            }
        }

        private void HandleShowAssessorsParcelNumberClick(object sender, EventArgs e)
        {
            try
            {
                if (sender is CheckBox)
                {
                    bool state = (sender as CheckBox).Checked;
                    this.mapLayout.SetShowAssessorsParcelNumber(state);
                    settings.ShowApnOnLabels = state;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void HandleShowPricesClick(object sender, EventArgs e)
        {
            try
            {
                if (sender is CheckBox)
                {
                    bool state = (sender as CheckBox).Checked;
                    this.mapLayout.SetShowPrice(state);
                    settings.ShowPriceOnLabels = state;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void HandleShowProximityClick(object sender, EventArgs e)
        {
            try
            {
                if (sender is CheckBox)
                {
                    bool state = (sender as CheckBox).Checked;
                    this.mapLayout.SetShowProximity(state);
                    settings.ShowProximityOnLabels = state;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        
        private void HandleShowThumbnailsClick(object sender, EventArgs e)
        {
            try
            {
                if (sender is CheckBox)
                {
                    bool state = (sender as CheckBox).Checked;
                    this.mapLayout.SetShowThumbnail(state);
                    settings.ShowThumbnailOnLabels = state;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Only stores the choice in the settings; nothing else in the form reads it.
        /// </summary>
        private void HandleTransferProximitiesClick(object sender, EventArgs e)
        {
            try
            {
                CheckBox cb = sender as CheckBox;

                if (cb != null)
                {
                    bool state = cb.Checked;
                    this.settings.TransferProximities = state;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Checking the box shows only subject rows and hides all others. Each Visible write
        /// recomputes the group checkboxes. Unchecking does nothing, so the current visibility is
        /// kept.
        /// </summary>
        private void HandleSubjectOnlyClick(object sender, EventArgs e)
        {
            try
            {
                if (sender is CheckBox && (sender as CheckBox).Checked)
                {
                    foreach (DataRow row in tblAddresses.Select())
                    {
                        if ((short)AddressType.Subject == (short)row["Type"])
                            row["Visible"] = true;
                        else
                            row["Visible"] = false;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Same flow as HandleOutlineColorClick, for the label text color.
        /// </summary>
        private void HandleTextColorClick(object sender, EventArgs e)
        {
            try
            {
                if (sender is Control)
                {
                    Control button = sender as Control;
                    if (button.Tag is AddressType)
                    {
                        dlgColor.Color = button.BackColor;
                        if (dlgColor.ShowDialog(button) == DialogResult.OK)
                        {
                            button.BackColor = dlgColor.Color;
                            this.mapLayout.SetLabelTextColor((AddressType)(button.Tag), button.BackColor);

                            switch ((AddressType)(button.Tag))
                            {
                                case AddressType.Subject:
                                    settings.SubjectLabelTextColor = button.BackColor;
                                    break;
                                case AddressType.Comparable:
                                    settings.ComparableLabelTextColor = button.BackColor;
                                    break;
                                case AddressType.Listing:
                                    settings.ListingLabelTextColor = button.BackColor;
                                    break;
                                case AddressType.Rental:
                                    settings.RentalLabelTextColor = button.BackColor;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Same flow as HandleOutlineColorClick, for the label background color.
        /// </summary>
        private void HandleBackColorClick(object sender, EventArgs e)
        {
            try
            {
                if (sender is Control)
                {
                    Control button = sender as Control;
                    if (button.Tag is AddressType)
                    {
                        dlgColor.Color = button.BackColor;
                        if (dlgColor.ShowDialog(button) == DialogResult.OK)
                        {
                            button.BackColor = dlgColor.Color;
                            this.mapLayout.SetLabelBackColor((AddressType)(button.Tag), button.BackColor);

                            switch ((AddressType)(button.Tag))
                            {
                                case AddressType.Subject:
                                    settings.SubjectLabelBackColor = button.BackColor;
                                    break;
                                case AddressType.Comparable:
                                    settings.ComparableLabelBackColor = button.BackColor;
                                    break;
                                case AddressType.Listing:
                                    settings.ListingLabelBackColor = button.BackColor;
                                    break;
                                case AddressType.Rental:
                                    settings.RentalLabelBackColor = button.BackColor;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void HandleUndoClick(object sender, EventArgs e)
        {
            try
            {
                // The button stays disabled until the map raises OnUndoDataAvailable again, which
                // HandleUndoDataAvailable handles.
                btnUndo.Enabled = false;
                mapLayout.Undo();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void HandleUndoDataAvailable(object sender, EventArgs e)
        {
            try
            {
                btnUndo.Enabled = true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Raised by the map control while it is busy. The overlay stays up until the map raises
        /// OnUserInputEnabled.
        /// </summary>
        private void HandleUserInputDisabled(object sender, EventArgs e)
        {
            try
            {
                this.busyLabel.Text = "Retrieving elevation data.  Please wait.";
                this.UserInputEnabled = false;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void HandleUserInputEnabled(object sender, EventArgs e)
        {
            try
            {
                this.UserInputEnabled = true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Any sender other than the two view radios falls back to the road view.
        /// </summary>
        private void HandleViewClick(object sender, EventArgs e)
        {
            try
            {
                if (sender is RadioButton)
                {
                    RadioButton radioButton = sender as RadioButton;

                    if (radioButton == this.radRoadView)
                    {
                        this.mapLayout.SetMapMode(SerializableMapMode.Road);
                    }
                    else if (radioButton == this.radAerialView)
                    {
                        this.mapLayout.SetMapMode(SerializableMapMode.Aerial);
                    }
                    else
                    {
                        this.mapLayout.SetMapMode(SerializableMapMode.Road);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Centers the busy panel inside its docked container after each resize. With a 610 x 353
        /// container and a 270 x 118 panel, the panel moves to (305 - 135, 176 - 59) = (170, 117).
        /// </summary>
        private void HandleBusyContainingPanelSizeChanged(object sender, EventArgs e)
        {
            try
            {
                int parentWidth = this.busyContainingPanel.Width;
                int parentHeight = this.busyContainingPanel.Height;
                int childWidth = this.busyPanel.Width;
                int childHeight = this.busyPanel.Height;
                int parentCenterX = parentWidth / 2;
                int parentCenterY = parentHeight / 2;
                int childCenterX = childWidth / 2;
                int childCenterY = childHeight / 2;
                int childX = parentCenterX - childCenterX;
                int childY = parentCenterY - childCenterY;
                Point childLocation = new Point(childX, childY);
                this.busyPanel.Location = childLocation;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void HandleTabControlSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                try
                {
                    // Returning to the Addresses tab, index 0, copies label positions from the map
                    // back into the table. This only happens while the layout tab is present,
                    // because before the first map there are no labels to read.
                    if (this.tcWorkspace.SelectedIndex == 0 && tcWorkspace.Contains(tabLayout))
                    {
                        SynchronizeAddressesWithMapState();
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
        }

        /// <summary>
        /// KeyPreview is on, so Escape reaches the form even while a child control has focus. It
        /// clears the markup tool and unchecks the toolbar buttons to match.
        /// </summary>
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.mapLayout.SetMarkupTool(string.Empty);
                SynchronizeMarkupToolWithMap();
            }            
        }

        /// <summary>
        /// FormClosing runs before FormClosed, so the window size and position stored here are
        /// included when MainForm_FormClosed saves the settings.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                int width = Width;
                int height = Height;
                this.settings.LastWindowWidth = width;
                this.settings.LastWindowHeight = height;

                Point point = Location;
                int x = point.X;
                int y = point.Y;
                this.settings.LastWindowX = x;
                this.settings.LastWindowY = y;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Settings is null when only the protected constructor ran.
                if (this.settings != null)
                    this.settings.Save();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// The box works in percent and the map property is a fraction, so 50 is sent as 0.5.
        /// SynchronizeSettingsProviderWithMapState and SynchronizeUiWithMapState use the same
        /// factor of 100 in reverse.
        /// </summary>
        private void numMarkupOpacity_ValueChanged(object sender, EventArgs e)
        {
            if (sender is NumericUpDown)
            {
                NumericUpDown updown = sender as NumericUpDown;
                this.mapLayout.SetMarkupProperty((string)updown.Tag, (updown.Value / 100).ToString());
            }
        }

        #endregion

        /// <summary>
        /// Initializes components for this form and inherited forms.
        /// </summary>
        [Description("Initializes components for this form and inherited forms.")]
        protected virtual void InitializeComponents()
        {
            // This is virtual and is called from the base constructor, so an override runs before
            // the derived constructor's own body and cannot rely on fields that body sets. Layout
            // stays suspended while the designer code adds controls.
            SuspendLayout();

            try
            {
                InitializeComponent(); // For designer support
            }
            finally
            {
                ResumeLayout(false);
            }
        }

        /// <summary>
        /// The map can change or finish its markup tool by itself, so the toolbar checks and the
        /// status text are refreshed from the map after each image change.
        /// </summary>
        private void mapLayout_MapImageChanged(object sender, EventArgs e)
        {
            SynchronizeMarkupToolWithMap();
        }

        /// <summary>
        /// Pushes every stored preference into the map, then sets the markup color buttons, border
        /// combo and opacity box to match. The label scale is read from this.settings rather than
        /// the parameter, and CalculateLabelScale throws if the stored value is not 1, 2 or 3.
        /// </summary>
        protected void SynchronizeMapStateWithSettingsProvider(SettingsProvider settings)
        {
            bool showPrice = settings.ShowPriceOnLabels;
            bool showApn = settings.ShowApnOnLabels;
            bool showProximity = settings.ShowProximityOnLabels;
            bool showThumbnail = settings.ShowThumbnailOnLabels;
            bool useArrows = settings.UseArrowLabels;
            LabelScale labelScale = CalculateLabelScale(this.settings.LabelScale);

            Color subjLabelBorderColor = settings.SubjectLabelBorderColor;
            Color subjLabelTextColor = settings.SubjectLabelTextColor;
            Color subjLabelBackColor = settings.SubjectLabelBackColor;

            Color compLabelBorderColor = settings.ComparableLabelBorderColor;
            Color compLabelTextColor = settings.ComparableLabelTextColor;
            Color compLabelBackColor = settings.ComparableLabelBackColor;

            Color listLabelBorderColor = settings.ListingLabelBorderColor;
            Color listLabelTextColor = settings.ListingLabelTextColor;
            Color listLabelBackColor = settings.ListingLabelBackColor;

            Color rentLabelBorderColor = settings.RentalLabelBorderColor;
            Color rentLabelTextColor = settings.RentalLabelTextColor;
            Color rentLabelBackColor = settings.RentalLabelBackColor;

            Color markupBorderColor = settings.MarkupBorderColor;
            Color markupBackColor = settings.MarkupBackColor;
            double markupBorderSize = settings.MarkupBorderSize;
            double opacity = settings.MarkupOpacity;

            this.mapLayout.SetShowPrice(showPrice);
            this.mapLayout.SetShowAssessorsParcelNumber(showApn);
            this.mapLayout.SetShowProximity(showProximity);
            this.mapLayout.SetShowThumbnail(showThumbnail);
            this.mapLayout.SetUsingArrowLabels(useArrows);
            this.mapLayout.SetLabelScale(LabelScaleBase + LabelScaleTick * (int)labelScale);

            this.mapLayout.SetLabelBorderColor(AddressType.Subject, subjLabelBorderColor);
            this.mapLayout.SetLabelTextColor(AddressType.Subject, subjLabelTextColor);
            this.mapLayout.SetLabelBackColor(AddressType.Subject, subjLabelBackColor);

            this.mapLayout.SetLabelBorderColor(AddressType.Comparable, compLabelBorderColor);
            this.mapLayout.SetLabelTextColor(AddressType.Comparable, compLabelTextColor);
            this.mapLayout.SetLabelBackColor(AddressType.Comparable, compLabelBackColor);

            this.mapLayout.SetLabelBorderColor(AddressType.Listing, listLabelBorderColor);
            this.mapLayout.SetLabelTextColor(AddressType.Listing, listLabelTextColor);
            this.mapLayout.SetLabelBackColor(AddressType.Listing, listLabelBackColor);

            this.mapLayout.SetLabelBorderColor(AddressType.Rental, rentLabelBorderColor);
            this.mapLayout.SetLabelTextColor(AddressType.Rental, rentLabelTextColor);
            this.mapLayout.SetLabelBackColor(AddressType.Rental, rentLabelBackColor);

            this.mapLayout.SetMarkupProperty(MarkupPropertyNames.ForeColor, markupBorderColor.ToArgb().ToString());
            this.mapLayout.SetMarkupProperty(MarkupPropertyNames.BackColor, markupBackColor.ToArgb().ToString());
            this.mapLayout.SetMarkupProperty(MarkupPropertyNames.BorderSize, markupBorderSize.ToString());
            this.mapLayout.SetMarkupProperty(MarkupPropertyNames.Opacity, opacity.ToString());
            this.btnOutlineMarkups.BackColor = markupBorderColor;
            this.btnBackMarkups.BackColor = markupBackColor;
            // FindString does a prefix match on the item text. A stored size of 2 gives "2" and
            // selects the second item. A size such as 2.5 finds nothing (-1) and falls back to the
            // first item, "1". Setting the index also resends BorderSize through the combo's
            // change handler.
            this.cmboMarkupBorderSize.SelectedIndex = Math.Max(cmboMarkupBorderSize.FindString(markupBorderSize.ToString()), 0);
            // An opacity of 0.5 becomes 50. The box's Value setter throws when the result is
            // outside the box's Minimum and Maximum.
            this.numMarkupOpacity.Value = ((decimal)opacity) * 100;
        }

        /// <summary>
        /// Copies the map's display settings into the given settings object. The markup values
        /// start from the form's controls and are replaced by the map's own values whenever the map
        /// returns a non-empty string.
        /// </summary>
        protected void SynchronizeSettingsProviderWithMapState(SettingsProvider settings)
        {
            bool showPrice = this.mapLayout.GetShowPrice();
            bool showApn = this.mapLayout.GetShowAssessorsParcelNumber();
            bool showProximity = this.mapLayout.GetShowProximity();
            bool showThumbnail = this.mapLayout.GetShowThumbnail();
            bool useArrows = this.mapLayout.GetUsingArrowLabels();
            // Math.Round absorbs floating-point error: a scale of 0.8 gives (0.8 - 0.6) / 0.1,
            // which is slightly off 2 in double arithmetic and rounds to 2.
            LabelScale labelScale = (LabelScale)Math.Round((this.mapLayout.GetLabelScale() - LabelScaleBase) / LabelScaleTick);

            Color subjLabelBorderColor = this.mapLayout.GetLabelBorderColor(AddressType.Subject);
            Color subjLabelTextColor = this.mapLayout.GetLabelTextColor(AddressType.Subject);
            Color subjLabelBackColor = this.mapLayout.GetLabelBackColor(AddressType.Subject);

            Color compLabelBorderColor = this.mapLayout.GetLabelBorderColor(AddressType.Comparable);
            Color compLabelTextColor = this.mapLayout.GetLabelTextColor(AddressType.Comparable);
            Color compLabelBackColor = this.mapLayout.GetLabelBackColor(AddressType.Comparable);

            Color listLabelBorderColor = this.mapLayout.GetLabelBorderColor(AddressType.Listing);
            Color listLabelTextColor = this.mapLayout.GetLabelTextColor(AddressType.Listing);
            Color listLabelBackColor = this.mapLayout.GetLabelBackColor(AddressType.Listing);

            Color rentLabelBorderColor = this.mapLayout.GetLabelBorderColor(AddressType.Rental);
            Color rentLabelTextColor = this.mapLayout.GetLabelTextColor(AddressType.Rental);
            Color rentLabelBackColor = this.mapLayout.GetLabelBackColor(AddressType.Rental);

            Color markupBorderColor = this.btnOutlineMarkups.BackColor;
            Color markupBackColor = this.btnBackMarkups.BackColor;
            // The combo's selected item is parsed directly, so an item must be selected when this
            // runs.
            double markupBorderSize = Convert.ToDouble(this.cmboMarkupBorderSize.SelectedItem.ToString());
            double opacity = ((double)this.numMarkupOpacity.Value) / 100;
            string propertyValue = this.mapLayout.GetMarkupProperty(MarkupPropertyNames.ForeColor);
            if (propertyValue != null && propertyValue != string.Empty)
            {
                markupBorderColor = Color.FromArgb(Convert.ToInt32(propertyValue));
            }
            propertyValue = this.mapLayout.GetMarkupProperty(MarkupPropertyNames.BackColor);
            if (propertyValue != null && propertyValue != string.Empty)
            {
                markupBackColor = Color.FromArgb(Convert.ToInt32(propertyValue));
            }
            propertyValue = this.mapLayout.GetMarkupProperty(MarkupPropertyNames.BorderSize);
            if (propertyValue != null && propertyValue != string.Empty)
            {
                markupBorderSize = Convert.ToDouble(propertyValue);
            }
            propertyValue = this.mapLayout.GetMarkupProperty(MarkupPropertyNames.Opacity);
            if (propertyValue != null && propertyValue != string.Empty)
            {
                opacity = Convert.ToDouble(propertyValue);
            }

            settings.ShowPriceOnLabels = showPrice;
            settings.ShowApnOnLabels = showApn;
            settings.ShowProximityOnLabels = showProximity;
            settings.ShowThumbnailOnLabels = showThumbnail;
            settings.UseArrowLabels = useArrows;
            settings.LabelScale = CalculateLabelScaleTrackBarValue(labelScale);

            settings.SubjectLabelBorderColor = subjLabelBorderColor;
            settings.SubjectLabelTextColor = subjLabelTextColor;
            settings.SubjectLabelBackColor = subjLabelBackColor;

            settings.ComparableLabelBorderColor = compLabelBorderColor;
            settings.ComparableLabelTextColor = compLabelTextColor;
            settings.ComparableLabelBackColor = compLabelBackColor;

            settings.ListingLabelBorderColor = listLabelBorderColor;
            settings.ListingLabelTextColor = listLabelTextColor;
            settings.ListingLabelBackColor = listLabelBackColor;

            settings.RentalLabelBorderColor = rentLabelBorderColor;
            settings.RentalLabelTextColor = rentLabelTextColor;
            settings.RentalLabelBackColor = rentLabelBackColor;

            settings.MarkupBorderColor = markupBorderColor;
            settings.MarkupBackColor = markupBackColor;
            settings.MarkupBorderSize = markupBorderSize;
            settings.MarkupOpacity = opacity;
        }

        /// <summary>
        /// Rebuilds the table's visibility from the labels currently on the map. Every row is
        /// hidden first, and then each label's row, found by ID, gets the label's coordinates and
        /// is shown again. Rows with no label end up hidden.
        /// </summary>
        protected void SynchronizeAddressesWithMapState()
        {
            DataTable addresses = this.AddressesTable;
            string sqlExpression = string.Empty;
            DataRow[] rows = null;

            rows = addresses.Select(sqlExpression);
            if (rows != null)
            {
                foreach (DataRow row in rows)
                {
                    // Each write raises HandleAddressColumnChanged, so the group checkboxes are
                    // recomputed once per row.
                    row["Visible"] = false;
                }
            }

            List<SerializableLabelManagerState> states = this.mapLayout.GetLocationData();
            foreach (SerializableLabelManagerState state in states)
            {
                SerializableLocation location = state.Coordinates;
                double longitude = location.Longitude;
                double latitude = location.Latitude;
                string id = state.FormId;

                // Single quotes in the ID are doubled for the filter expression, so O'Neil becomes
                // 'O''Neil'. A null ID matches rows whose ID is empty.
                sqlExpression = "ID = '" + (id ?? string.Empty).Replace("'", "''") + "'";
                rows = addresses.Select(sqlExpression);
                if (rows != null)
                {
                    foreach (DataRow row in rows)
                    {
                        // Writing coordinates runs HandleAddressColumnChanging, which clears
                        // Confidence when a label has been moved away from the stored position.
                        row["Longitude"] = longitude;
                        row["Latitude"] = latitude;
                        row["Visible"] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Checks exactly the toolbar button whose Tag matches the map's current tool name and
        /// shows its instruction text. An empty tool name unchecks every button and clears the
        /// status line. The strip's text label is not a ToolStripButton and is skipped.
        /// </summary>
        private void SynchronizeMarkupToolWithMap()
        {
            string tool = this.mapLayout.GetMarkupTool();
            string statusMessage = string.Empty;
            foreach (ToolStripItem item in this.toolStripMarkup.Items)
            {
                if (item is ToolStripButton)
                {
                    ToolStripButton button = item as ToolStripButton;
                    button.Checked = button.Tag.ToString() == tool;
                    if (button.Checked)
                    {
                        if (button == this.toolStripButtonMarkupPolygon)
                        {
                            statusMessage = "To complete your Neighborhood Boundary, double click, or hit the Escape key (ESC).";
                        }
                        else if (button == this.toolStripButtonMarkupEraser)
                        {
                            statusMessage = "Click a polygon to delete it.  To cancel, hit the Escape key (ESC).";
                        }
                    }
                }
            }
            this.lblStatus.Text = statusMessage;
        }

        /// <summary>
        /// Makes the controls show the map's current state. Setting Checked and Value from code
        /// does not raise the Click or Scroll handlers, so most settings are not touched.
        /// HandleLabelTypeClick is called directly, though, so UseArrowLabels is written to the
        /// settings here.
        /// </summary>
        protected void SynchronizeUiWithMapState()
        {
            SerializableMapMode mode = this.mapLayout.GetMapMode();
            // A map mode other than road or aerial leaves both view radios as they were.
            if (mode == SerializableMapMode.Road)
            {
                this.radRoadView.Checked = true;
            }
            else if (mode == SerializableMapMode.Aerial)
            {
                this.radAerialView.Checked = true;
            }

            if (this.mapLayout.GetUsingArrowLabels())
            {
                this.radArrowLabels.Checked = true;
                HandleLabelTypeClick(radArrowLabels, new EventArgs());
            }
            else
            {
                this.radBalloonLabels.Checked = true;
                HandleLabelTypeClick(radBalloonLabels, new EventArgs());
            }

            this.chkShowThumbnails.Checked = this.mapLayout.GetShowThumbnail();
            this.chkShowProximity.Checked = this.mapLayout.GetShowProximity();
            this.chkShowAPN.Checked = this.mapLayout.GetShowAssessorsParcelNumber();
            this.chkShowPrices.Checked = this.mapLayout.GetShowPrice();

            LabelScale labelScale = (LabelScale)Math.Round((this.mapLayout.GetLabelScale() - LabelScaleBase) / LabelScaleTick);
            int trackValue = CalculateLabelScaleTrackBarValue(labelScale);
            // The trackbar position is derived from the map's scale through the same base and
            // tick: a scale of 0.8 with the default values gives enum value 2.
            this.tbLabelSize.Value = trackValue;

            this.btnOutlineSubject.BackColor = this.mapLayout.GetLabelBorderColor(AddressType.Subject);
            this.btnOutlineSales.BackColor = this.mapLayout.GetLabelBorderColor(AddressType.Comparable);
            this.btnOutlineListings.BackColor = this.mapLayout.GetLabelBorderColor(AddressType.Listing);
            this.btnOutlineRentals.BackColor = this.mapLayout.GetLabelBorderColor(AddressType.Rental);

            this.btnTextSubject.BackColor = this.mapLayout.GetLabelTextColor(AddressType.Subject);
            this.btnTextSales.BackColor = this.mapLayout.GetLabelTextColor(AddressType.Comparable);
            this.btnTextListings.BackColor = this.mapLayout.GetLabelTextColor(AddressType.Listing);
            this.btnTextRentals.BackColor = this.mapLayout.GetLabelTextColor(AddressType.Rental);

            this.btnBackSubject.BackColor = this.mapLayout.GetLabelBackColor(AddressType.Subject);
            this.btnBackSales.BackColor = this.mapLayout.GetLabelBackColor(AddressType.Comparable);
            this.btnBackListings.BackColor = this.mapLayout.GetLabelBackColor(AddressType.Listing);
            this.btnBackRentals.BackColor = this.mapLayout.GetLabelBackColor(AddressType.Rental);

            string propertyValue = this.mapLayout.GetMarkupProperty(MarkupPropertyNames.ForeColor);
            if (propertyValue != null && propertyValue != string.Empty)
            {
                this.btnOutlineMarkups.BackColor = Color.FromArgb(Convert.ToInt32(propertyValue));
            }
            propertyValue = this.mapLayout.GetMarkupProperty(MarkupPropertyNames.BackColor);
            if (propertyValue != null && propertyValue != string.Empty)
            {
                this.btnBackMarkups.BackColor = Color.FromArgb(Convert.ToInt32(propertyValue));
            }
            propertyValue = this.mapLayout.GetMarkupProperty(MarkupPropertyNames.BorderSize);
            if (propertyValue != null && propertyValue != string.Empty)
            {
                this.cmboMarkupBorderSize.SelectedIndex = Math.Max(cmboMarkupBorderSize.FindString(propertyValue), 0);
            }
            propertyValue = this.mapLayout.GetMarkupProperty(MarkupPropertyNames.Opacity);
            if (propertyValue != null && propertyValue != string.Empty)
            {
                // The map stores a fraction and the box shows percent, so "0.5" becomes 50.
                // Setting Value raises numMarkupOpacity_ValueChanged, which sends the opacity back
                // to the map.
                this.numMarkupOpacity.Value = Convert.ToDecimal(propertyValue) * 100;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            try
            {
                if (!this.DesignMode)
                {
                    // Caption renaming waits until the form is shown and the caller has filled the
                    // table. It is skipped in the designer, where there is no settings object.
                    InitializeUseSalesCaptionRadioButtons();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            base.OnShown(e);
        }

        /// <summary>
        /// Sets each group checkbox to Checked when all of its rows are visible, Unchecked when
        /// none are, and Indeterminate when they are mixed. For example, with the subject shown,
        /// all sales hidden and one of two listings shown, Sales becomes Unchecked and Listings
        /// Indeterminate.
        /// </summary>
        private void RefreshAddressGroupCheckboxes()
        {
            //Don't do any recursive checking in the middle of this.
            tblAddresses.ColumnChanged -= new DataColumnChangeEventHandler(this.HandleAddressColumnChanged);
            try
            {
                int addressIndex = 0;
                // Sorting by type makes rows of the same type adjacent, which the grouping loop
                // below relies on.
                DataRow[] rows = tblAddresses.Select("", "type");
                bool isSubjectSelected = false;

                while (addressIndex < rows.Length)
                {
                    bool isTypeVisible = true;
                    bool isTypeInvisible = true;

                    AddressType addressType = (AddressType)(short)rows[addressIndex]["Type"];
                    CheckBox checkBox = this.GetAddressTypeCheckbox(addressType);
                    // The inner loop consumes one run of equal types, combining Visible with AND
                    // in both directions, and leaves addressIndex at the first row of the next
                    // type.
                    while ((addressIndex < rows.Length) && (addressType == (AddressType)(short)rows[addressIndex]["Type"]))
                    {
                        isTypeVisible &= (bool)rows[addressIndex]["Visible"];
                        isTypeInvisible &= !((bool)rows[addressIndex]["Visible"]);
                        addressIndex++;
                    }

                    if (checkBox != null)
                    {
                        if (isTypeVisible)
                            checkBox.CheckState = CheckState.Checked;
                        else if (isTypeInvisible)
                            checkBox.CheckState = CheckState.Unchecked;
                        else
                            checkBox.CheckState = CheckState.Indeterminate;
                    }

                    // The subject group sets the Subject Only flag to "all subjects visible". Each
                    // group sorted after it ANDs in "all hidden", so with the earlier example the
                    // partly shown listings turn the flag off. A table with no rows leaves the box
                    // unchecked.
                    if (addressType == AddressType.Subject)
                    {
                        isSubjectSelected = isTypeVisible;
                    }
                    else
                    {
                        isSubjectSelected &= isTypeInvisible;
                    }
                }

                // This overrides the three-state value given to the subject checkbox inside the
                // loop with a plain checked or unchecked state.
                GetAddressTypeCheckbox(AddressType.Subject).Checked = isSubjectSelected;
            }
            finally
            {
                tblAddresses.ColumnChanged += new DataColumnChangeEventHandler(this.HandleAddressColumnChanged);
            }
        }

        /// <summary>
        /// Rebuilds all labels from the table, with rows sorted by Type descending. The same
        /// position i goes to both passes, so each row keeps one index whichever pass creates its
        /// label. The form is disabled during the rebuild, and its previous Enabled state is
        /// restored even if a label fails.
        /// </summary>
        private void RefreshLabels()
        {
            DataRow[] rows = tblAddresses.Select("", "[Type] DESC");
            bool enabled = this.Enabled;

            try
            {
                this.Enabled = false;

                mapLayout.ClearAllLabels();

                //Add geocoded labels.
                for (int i = 0; i < rows.Length; i++)
                {
                    DataRow row = rows[i];
                    // A DBNull Visible value counts as hidden.
                    bool visible = (row["Visible"] != DBNull.Value ? (bool)row["Visible"] : false);

                    if (visible)
                    {
                        CreateLabel(row, i, createGeocodedLabels: true);
                    }
                }

                //Center the map.
                mapLayout.ViewBestFit();

                //Add ungeocoded labels.
                for (int i = 0; i < rows.Length; i++ )
                {
                    DataRow row = rows[i];
                    bool visible = (row["Visible"] != DBNull.Value ? (bool)row["Visible"] : false);

                    if (visible)
                    {
                        CreateLabel(row, i, createGeocodedLabels: false);
                    }
                }
            }
            finally
            {
                this.Enabled = enabled;
            }
        }

        /// <summary>
        /// A radio is checked only when every Comparable caption starts with its Tag. Setting
        /// Checked from code does not raise Click, so captions are not renamed here. With no
        /// Comparable rows both tests pass, and both radios are set in the panel's control order.
        /// </summary>
        private void RefreshSalesCaptionButtons()
        {
            DataRow[] rows = tblAddresses.Select("[type] = " + ((int)AddressType.Comparable).ToString());

            foreach (Control control in pnlSalesCaptions.Controls)
            {
                if (control is RadioButton)
                {
                    RadioButton radioButton = control as RadioButton;

                    bool check = true;
                    foreach (DataRow row in rows)
                    {
                        // Caption does not accept DBNull, so the direct string cast holds for
                        // stored rows.
                        check &= ((string)row["Caption"]).StartsWith(radioButton.Tag.ToString());
                    }
                    radioButton.Checked = check;
                }
            }
        }

        /// <summary>
        /// CheckOnClick has already toggled the button when Click arrives. A checked button selects
        /// its tool by Tag ("MarkupPolygon" or "MarkupEraser"), and an unchecked one clears the
        /// tool. The strip's own Click event is also wired here, but its sender is the ToolStrip,
        /// so the type test ignores it.
        /// </summary>
        private void toolStripButtonMarkupTool_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripButton)
            {
                ToolStripButton button = sender as ToolStripButton;
                if (button.Checked)
                {
                    this.mapLayout.SetMarkupTool(button.Tag.ToString());
                }
                else
                {
                    this.mapLayout.SetMarkupTool(string.Empty);
                }

                //Send the default settings to the map control.
                this.mapLayout.SetMarkupProperty(MarkupPropertyNames.ForeColor, btnOutlineMarkups.BackColor.ToArgb().ToString());
                // The current colors, border size and opacity are resent on every tool change, so
                // the map draws with what the Preferences tab shows even if those values were
                // never applied.
                this.mapLayout.SetMarkupProperty(MarkupPropertyNames.BackColor, btnBackMarkups.BackColor.ToArgb().ToString());
                this.mapLayout.SetMarkupProperty(MarkupPropertyNames.BorderSize, this.cmboMarkupBorderSize.SelectedItem.ToString());
                this.mapLayout.SetMarkupProperty(MarkupPropertyNames.Opacity, (this.numMarkupOpacity.Value / 100).ToString());

                // The map's tool decides which buttons end up checked, so picking the eraser while
                // the polygon tool is checked leaves only the eraser checked.
                SynchronizeMarkupToolWithMap();
            }
        }

        protected void HandleException(Exception e)
        {
            // While the form is being disposed, the message box is shown without an owner so it is
            // not attached to a closing window. Only the exception's Message text is shown.
            MainForm owner = this.IsDisposed || this.Disposing ? null : this;
            string message = e.Message;

            MessageBox.Show(owner, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Creates and lays out the controls of the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.bsrcAddresses = new System.Windows.Forms.BindingSource(this.components);
            this.dsetLabels = new System.Data.DataSet();
            this.tblAddresses = new System.Data.DataTable();
            System.Data.DataColumn dataColumn16 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn8 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn9 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn7 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn18 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn10 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn11 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn12 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn13 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn14 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn15 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn17 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn19 = new System.Data.DataColumn();
            System.Data.DataColumn dataColumn20 = new System.Data.DataColumn();
            System.Windows.Forms.Panel pnlAddressOptions = new System.Windows.Forms.Panel();
            this.chkSubjectOnly = new System.Windows.Forms.CheckBox();
            this.chkSales = new System.Windows.Forms.CheckBox();
            this.chkListings = new System.Windows.Forms.CheckBox();
            this.chkRentals = new System.Windows.Forms.CheckBox();
            this.pnlSalesCaptions = new System.Windows.Forms.Panel();
            this.radUseSales = new System.Windows.Forms.RadioButton();
            this.radUseComps = new System.Windows.Forms.RadioButton();
            this.btnGeocode = new System.Windows.Forms.Button();
            this.grdAddresses = new System.Windows.Forms.DataGridView();
            this.gridColumnVisible = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.gridColumnCaption = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gridColumnAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gridColumnLocality = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gridColumnAdminDistrict = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gridColumnPostalCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gridColumnLatitude = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gridColumnLongitude = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gridColumnConfidence = new System.Windows.Forms.DataGridViewTextBoxColumn();
            System.Windows.Forms.GroupBox grpLabelSize = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Label lblSizeLarge = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblSizeMedium = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblSizeSmall = new System.Windows.Forms.Label();
            this.tbLabelSize = new System.Windows.Forms.TrackBar();
            System.Windows.Forms.GroupBox grpColors = new System.Windows.Forms.GroupBox();
            this.btnBackMarkups = new System.Windows.Forms.Button();
            this.btnOutlineMarkups = new System.Windows.Forms.Button();
            this.lblColorMarkups = new System.Windows.Forms.Label();
            this.btnBackRentals = new System.Windows.Forms.Button();
            this.btnBackListings = new System.Windows.Forms.Button();
            this.btnBackSales = new System.Windows.Forms.Button();
            this.btnBackSubject = new System.Windows.Forms.Button();
            System.Windows.Forms.Label lblColorBack = new System.Windows.Forms.Label();
            this.btnTextRentals = new System.Windows.Forms.Button();
            this.btnTextListings = new System.Windows.Forms.Button();
            this.btnTextSales = new System.Windows.Forms.Button();
            this.btnTextSubject = new System.Windows.Forms.Button();
            System.Windows.Forms.Label lblColorText = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblColorOutline = new System.Windows.Forms.Label();
            this.btnOutlineRentals = new System.Windows.Forms.Button();
            this.btnOutlineListings = new System.Windows.Forms.Button();
            this.btnOutlineSales = new System.Windows.Forms.Button();
            System.Windows.Forms.Label lblColorRentals = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblColorListings = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblColorSales = new System.Windows.Forms.Label();
            this.lblColorSubject = new System.Windows.Forms.Label();
            this.btnOutlineSubject = new System.Windows.Forms.Button();
            System.Windows.Forms.GroupBox grpLabelType = new System.Windows.Forms.GroupBox();
            this.radArrowLabels = new System.Windows.Forms.RadioButton();
            this.radBalloonLabels = new System.Windows.Forms.RadioButton();
            this.mapThumbnail = new Service.Mapping.Lib.BingMapThumbnailControl();
            System.Windows.Forms.Panel pnlThumbnail = new System.Windows.Forms.Panel();
            this.toolStripMarkup = new System.Windows.Forms.ToolStrip();
            System.Windows.Forms.ToolStripLabel toolStripLabelMarkupTools = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonMarkupPolygon = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonMarkupEraser = new System.Windows.Forms.ToolStripButton();
            this.busyProgressBar = new System.Windows.Forms.ProgressBar();
            this.grpBalloonOptions = new System.Windows.Forms.GroupBox();
            this.chkShowPrices = new System.Windows.Forms.CheckBox();
            this.chkShowProximity = new System.Windows.Forms.CheckBox();
            this.chkShowAPN = new System.Windows.Forms.CheckBox();
            this.chkShowThumbnails = new System.Windows.Forms.CheckBox();
            this.busyLabel = new System.Windows.Forms.Label();
            this.tcWorkspace = new System.Windows.Forms.TabControl();
            this.tabAddresses = new System.Windows.Forms.TabPage();
            this.tabPreferences = new System.Windows.Forms.TabPage();
            this.grpMarkupOptions = new System.Windows.Forms.GroupBox();
            this.numMarkupOpacity = new System.Windows.Forms.NumericUpDown();
            this.cmboMarkupBorderSize = new System.Windows.Forms.ComboBox();
            this.lblMarkupBorderSize = new System.Windows.Forms.Label();
            this.lblMarkupOpacity = new System.Windows.Forms.Label();
            this.grpGeocodeOptions = new System.Windows.Forms.GroupBox();
            this.chkScrubAddresses = new System.Windows.Forms.CheckBox();
            this.grpTransferOptions = new System.Windows.Forms.GroupBox();
            this.chkTransferProximities = new System.Windows.Forms.CheckBox();
            this.tabLayout = new System.Windows.Forms.TabPage();
            this.busyContainingPanel = new System.Windows.Forms.Panel();
            this.busyPanel = new System.Windows.Forms.Panel();
            this.mapLayout = new Service.Mapping.Lib.BingMapControl();
            this.pnlMarkup = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.pnlRight = new System.Windows.Forms.Panel();
            this.pnlTransfer = new System.Windows.Forms.Panel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCopy = new System.Windows.Forms.Button();
            this.pnlMapControls = new System.Windows.Forms.Panel();
            this.btnUndo = new System.Windows.Forms.Button();
            this.radAerialView = new System.Windows.Forms.RadioButton();
            this.radRoadView = new System.Windows.Forms.RadioButton();
            this.dlgColor = new System.Windows.Forms.ColorDialog();
            this.dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
            this.clipboardTimer = new System.Windows.Forms.Timer(this.components);
            this.saveFileTimer = new System.Windows.Forms.Timer(this.components);
            pnlAddressOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bsrcAddresses)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsetLabels)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tblAddresses)).BeginInit();
            this.pnlSalesCaptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdAddresses)).BeginInit();
            grpLabelSize.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbLabelSize)).BeginInit();
            grpColors.SuspendLayout();
            pnlThumbnail.SuspendLayout();
            grpLabelType.SuspendLayout();
            this.toolStripMarkup.SuspendLayout();
            this.grpBalloonOptions.SuspendLayout();
            this.tcWorkspace.SuspendLayout();
            this.tabAddresses.SuspendLayout();
            this.tabPreferences.SuspendLayout();
            this.grpMarkupOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMarkupOpacity)).BeginInit();
            this.grpGeocodeOptions.SuspendLayout();
            this.grpTransferOptions.SuspendLayout();
            this.tabLayout.SuspendLayout();
            this.busyContainingPanel.SuspendLayout();
            this.busyPanel.SuspendLayout();
            this.pnlMarkup.SuspendLayout();
            this.pnlRight.SuspendLayout();
            this.pnlTransfer.SuspendLayout();
            this.pnlMapControls.SuspendLayout();
            this.SuspendLayout();
            //
            // bsrcAddresses
            //
            this.bsrcAddresses.DataMember = "tblAddresses";
            this.bsrcAddresses.DataSource = this.dsetLabels;
            this.bsrcAddresses.Filter = "";
            //
            // dsetLabels
            //
            this.dsetLabels.DataSetName = "dsetLabels";
            this.dsetLabels.Tables.AddRange(new System.Data.DataTable[] {
            this.tblAddresses});
            //
            // tblAddresses
            //
            this.tblAddresses.Columns.AddRange(new System.Data.DataColumn[] {
            dataColumn16,
            dataColumn14,
            dataColumn15,
            dataColumn8,
            dataColumn9,
            dataColumn7,
            dataColumn18,
            dataColumn10,
            dataColumn11,
            dataColumn12,
            dataColumn17,
            dataColumn19,
            dataColumn20,
            dataColumn13});
            this.tblAddresses.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "ID"}, true)});
            this.tblAddresses.PrimaryKey = new System.Data.DataColumn[] {
        dataColumn16};
            this.tblAddresses.TableName = "tblAddresses";
            //
            // dataColumn16
            //
            dataColumn16.AllowDBNull = false;
            dataColumn16.ColumnName = "ID";
            //
            // dataColumn8
            //
            dataColumn8.AllowDBNull = false;
            dataColumn8.ColumnName = "Caption";
            //
            // dataColumn9
            //
            dataColumn9.ColumnName = "Address";
            //
            // dataColumn7
            //
            dataColumn7.Caption = "City";
            dataColumn7.ColumnName = "Locality";
            //
            // dataColumn18
            //
            dataColumn18.Caption = "State";
            dataColumn18.ColumnName = "AdminDistrict";
            //
            // dataColumn10
            //
            dataColumn10.Caption = "Zip";
            dataColumn10.ColumnName = "PostalCode";
            //
            // dataColumn11
            //
            dataColumn11.ColumnName = "Country";
            //
            // dataColumn12
            //
            dataColumn12.ColumnName = "Information";
            //
            // dataColumn13
            //
            dataColumn13.ColumnName = "Bitmap";
            dataColumn13.DataType = typeof(byte[]);
            //
            // dataColumn14
            //
            dataColumn14.AllowDBNull = false;
            dataColumn14.ColumnName = "Type";
            dataColumn14.DataType = typeof(short);
            //
            // dataColumn15
            //
            dataColumn15.AllowDBNull = false;
            dataColumn15.ColumnName = "Visible";
            dataColumn15.DataType = typeof(bool);
            //
            // dataColumn17
            //
            dataColumn17.ColumnName = "Latitude";
            dataColumn17.DataType = typeof(double);
            //
            // dataColumn19
            //
            dataColumn19.ColumnName = "Longitude";
            dataColumn19.DataType = typeof(double);
            //
            // dataColumn20
            //
            dataColumn20.ColumnName = "Confidence";
            //
            // pnlAddressOptions
            //
            pnlAddressOptions.BackColor = System.Drawing.Color.White;
            pnlAddressOptions.Controls.Add(this.chkSubjectOnly);
            pnlAddressOptions.Controls.Add(this.chkSales);
            pnlAddressOptions.Controls.Add(this.chkListings);
            pnlAddressOptions.Controls.Add(this.chkRentals);
            pnlAddressOptions.Controls.Add(this.pnlSalesCaptions);
            pnlAddressOptions.Controls.Add(this.btnGeocode);
            pnlAddressOptions.Dock = System.Windows.Forms.DockStyle.Top;
            pnlAddressOptions.Location = new System.Drawing.Point(3, 3);
            pnlAddressOptions.Name = "pnlAddressOptions";
            pnlAddressOptions.Padding = new System.Windows.Forms.Padding(3);
            pnlAddressOptions.Size = new System.Drawing.Size(770, 35);
            pnlAddressOptions.TabIndex = 0;
            //
            // chkSubjectOnly
            //
            this.chkSubjectOnly.AutoSize = true;
            this.chkSubjectOnly.Location = new System.Drawing.Point(6, 10);
            this.chkSubjectOnly.Name = "chkSubjectOnly";
            this.chkSubjectOnly.Size = new System.Drawing.Size(86, 17);
            this.chkSubjectOnly.TabIndex = 0;
            this.chkSubjectOnly.Tag = "AddressType.Subject";
            this.chkSubjectOnly.Text = "Subject &Only";
            this.chkSubjectOnly.UseVisualStyleBackColor = true;
            this.chkSubjectOnly.Click += new System.EventHandler(this.HandleSubjectOnlyClick);
            //
            // chkSales
            //
            this.chkSales.AutoSize = true;
            this.chkSales.Checked = true;
            this.chkSales.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSales.Location = new System.Drawing.Point(98, 10);
            this.chkSales.Name = "chkSales";
            this.chkSales.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.chkSales.Size = new System.Drawing.Size(62, 17);
            this.chkSales.TabIndex = 1;
            this.chkSales.Tag = "AddressType.Comparable";
            this.chkSales.Text = "&Sales";
            this.chkSales.UseVisualStyleBackColor = true;
            this.chkSales.Click += new System.EventHandler(this.HandleAddressGroupClick);
            //
            // chkListings
            //
            this.chkListings.AutoSize = true;
            this.chkListings.Checked = true;
            this.chkListings.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkListings.Location = new System.Drawing.Point(166, 10);
            this.chkListings.Name = "chkListings";
            this.chkListings.Size = new System.Drawing.Size(61, 17);
            this.chkListings.TabIndex = 2;
            this.chkListings.Tag = "AddressType.Listing";
            this.chkListings.Text = "&Listings";
            this.chkListings.UseVisualStyleBackColor = true;
            this.chkListings.Click += new System.EventHandler(this.HandleAddressGroupClick);
            //
            // chkRentals
            //
            this.chkRentals.AutoSize = true;
            this.chkRentals.Checked = true;
            this.chkRentals.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkRentals.Location = new System.Drawing.Point(233, 10);
            this.chkRentals.Name = "chkRentals";
            this.chkRentals.Size = new System.Drawing.Size(62, 17);
            this.chkRentals.TabIndex = 3;
            this.chkRentals.Tag = "AddressType.Rental";
            this.chkRentals.Text = "&Rentals";
            this.chkRentals.UseVisualStyleBackColor = true;
            this.chkRentals.Click += new System.EventHandler(this.HandleAddressGroupClick);
            //
            // pnlSalesCaptions
            //
            this.pnlSalesCaptions.Controls.Add(this.radUseSales);
            this.pnlSalesCaptions.Controls.Add(this.radUseComps);
            this.pnlSalesCaptions.Location = new System.Drawing.Point(330, 3);
            this.pnlSalesCaptions.Name = "pnlSalesCaptions";
            this.pnlSalesCaptions.Size = new System.Drawing.Size(283, 30);
            this.pnlSalesCaptions.TabIndex = 4;
            //
            // radUseSales
            //
            this.radUseSales.AutoSize = true;
            this.radUseSales.Location = new System.Drawing.Point(3, 6);
            this.radUseSales.Name = "radUseSales";
            this.radUseSales.Size = new System.Drawing.Size(104, 17);
            this.radUseSales.TabIndex = 1;
            this.radUseSales.Tag = "Sale";
            this.radUseSales.Text = "Label as \"S&ales\"";
            this.radUseSales.UseVisualStyleBackColor = true;
            this.radUseSales.Click += new System.EventHandler(this.HandleSalesCaptionClick);
            //
            // radUseComps
            //
            this.radUseComps.AutoSize = true;
            this.radUseComps.Location = new System.Drawing.Point(122, 6);
            this.radUseComps.Name = "radUseComps";
            this.radUseComps.Size = new System.Drawing.Size(110, 17);
            this.radUseComps.TabIndex = 2;
            this.radUseComps.Tag = "Comp";
            this.radUseComps.Text = "Label as \"&Comps\"";
            this.radUseComps.UseVisualStyleBackColor = true;
            this.radUseComps.Click += new System.EventHandler(this.HandleSalesCaptionClick);
            //
            // btnGeocode
            //
            this.btnGeocode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGeocode.Location = new System.Drawing.Point(675, 6);
            this.btnGeocode.Name = "btnGeocode";
            this.btnGeocode.Size = new System.Drawing.Size(89, 23);
            this.btnGeocode.TabIndex = 6;
            this.btnGeocode.Text = "&Get Map";
            this.btnGeocode.UseVisualStyleBackColor = true;
            this.btnGeocode.Click += new System.EventHandler(this.HandleGeocodeButtonClicked);
            //
            // grdAddresses
            //
            this.grdAddresses.AllowUserToAddRows = false;
            this.grdAddresses.AllowUserToDeleteRows = false;
            this.grdAddresses.AllowUserToResizeColumns = false;
            this.grdAddresses.AllowUserToResizeRows = false;
            this.grdAddresses.AutoGenerateColumns = false;
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle7.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle7.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle7.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle7.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdAddresses.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle7;
            this.grdAddresses.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.gridColumnVisible,
            this.gridColumnCaption,
            this.gridColumnAddress,
            this.gridColumnLocality,
            this.gridColumnAdminDistrict,
            this.gridColumnPostalCode,
            this.gridColumnLatitude,
            this.gridColumnLongitude,
            this.gridColumnConfidence});
            this.grdAddresses.DataSource = this.bsrcAddresses;
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle8.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle8.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle8.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle8.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grdAddresses.DefaultCellStyle = dataGridViewCellStyle8;
            this.grdAddresses.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdAddresses.Location = new System.Drawing.Point(3, 38);
            this.grdAddresses.MultiSelect = false;
            this.grdAddresses.Name = "grdAddresses";
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle9.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle9.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle9.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle9.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle9.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdAddresses.RowHeadersDefaultCellStyle = dataGridViewCellStyle9;
            this.grdAddresses.RowHeadersVisible = false;
            this.grdAddresses.Size = new System.Drawing.Size(770, 394);
            this.grdAddresses.TabIndex = 1;
            this.grdAddresses.CurrentCellDirtyStateChanged += new System.EventHandler(this.HandleAddressGridCurrentCellDirtyStateChanged);
            this.grdAddresses.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.HandleAddressGridDataError);
            //
            // gridColumnVisible
            //
            this.gridColumnVisible.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.gridColumnVisible.DataPropertyName = "Visible";
            this.gridColumnVisible.Frozen = true;
            this.gridColumnVisible.HeaderText = "Map";
            this.gridColumnVisible.Name = "gridColumnVisible";
            this.gridColumnVisible.Width = 34;
            //
            // gridColumnCaption
            //
            this.gridColumnCaption.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.gridColumnCaption.DataPropertyName = "Caption";
            this.gridColumnCaption.Frozen = true;
            this.gridColumnCaption.HeaderText = "Caption";
            this.gridColumnCaption.Name = "gridColumnCaption";
            this.gridColumnCaption.Width = 68;
            //
            // gridColumnAddress
            //
            this.gridColumnAddress.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.gridColumnAddress.DataPropertyName = "Address";
            this.gridColumnAddress.HeaderText = "Address";
            this.gridColumnAddress.MinimumWidth = 150;
            this.gridColumnAddress.Name = "gridColumnAddress";
            //
            // gridColumnLocality
            //
            this.gridColumnLocality.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.gridColumnLocality.DataPropertyName = "Locality";
            this.gridColumnLocality.HeaderText = "City";
            this.gridColumnLocality.Name = "gridColumnLocality";
            this.gridColumnLocality.Width = 49;
            //
            // gridColumnAdminDistrict
            //
            this.gridColumnAdminDistrict.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.gridColumnAdminDistrict.DataPropertyName = "AdminDistrict";
            this.gridColumnAdminDistrict.HeaderText = "State";
            this.gridColumnAdminDistrict.Name = "gridColumnAdminDistrict";
            this.gridColumnAdminDistrict.Width = 57;
            //
            // gridColumnPostalCode
            //
            this.gridColumnPostalCode.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.gridColumnPostalCode.DataPropertyName = "PostalCode";
            this.gridColumnPostalCode.HeaderText = "Zip";
            this.gridColumnPostalCode.Name = "gridColumnPostalCode";
            this.gridColumnPostalCode.Width = 47;
            //
            // gridColumnLatitude
            //
            this.gridColumnLatitude.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.gridColumnLatitude.DataPropertyName = "Latitude";
            this.gridColumnLatitude.HeaderText = "Latitude";
            this.gridColumnLatitude.Name = "gridColumnLatitude";
            this.gridColumnLatitude.Width = 70;
            //
            // gridColumnLongitude
            //
            this.gridColumnLongitude.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.gridColumnLongitude.DataPropertyName = "Longitude";
            this.gridColumnLongitude.HeaderText = "Longitude";
            this.gridColumnLongitude.Name = "gridColumnLongitude";
            this.gridColumnLongitude.Width = 79;
            //
            // gridColumnConfidence
            //
            this.gridColumnConfidence.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.gridColumnConfidence.DataPropertyName = "Confidence";
            this.gridColumnConfidence.HeaderText = "Confidence";
            this.gridColumnConfidence.Name = "gridColumnConfidence";
            this.gridColumnConfidence.ReadOnly = true;
            this.gridColumnConfidence.Width = 86;
            //
            // grpLabelSize
            //
            grpLabelSize.Controls.Add(lblSizeLarge);
            grpLabelSize.Controls.Add(lblSizeMedium);
            grpLabelSize.Controls.Add(lblSizeSmall);
            grpLabelSize.Controls.Add(this.tbLabelSize);
            grpLabelSize.Location = new System.Drawing.Point(8, 6);
            grpLabelSize.Name = "grpLabelSize";
            grpLabelSize.Size = new System.Drawing.Size(269, 83);
            grpLabelSize.TabIndex = 0;
            grpLabelSize.TabStop = false;
            grpLabelSize.Text = "Label Si&ze";
            //
            // lblSizeLarge
            //
            lblSizeLarge.Location = new System.Drawing.Point(146, 20);
            lblSizeLarge.Name = "lblSizeLarge";
            lblSizeLarge.Size = new System.Drawing.Size(41, 13);
            lblSizeLarge.TabIndex = 2;
            lblSizeLarge.Text = "Large";
            lblSizeLarge.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            // lblSizeMedium
            //
            lblSizeMedium.Location = new System.Drawing.Point(80, 20);
            lblSizeMedium.Name = "lblSizeMedium";
            lblSizeMedium.Size = new System.Drawing.Size(60, 13);
            lblSizeMedium.TabIndex = 1;
            lblSizeMedium.Text = "Medium";
            lblSizeMedium.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // lblSizeSmall
            //
            lblSizeSmall.Location = new System.Drawing.Point(37, 20);
            lblSizeSmall.Name = "lblSizeSmall";
            lblSizeSmall.Size = new System.Drawing.Size(37, 13);
            lblSizeSmall.TabIndex = 0;
            lblSizeSmall.Text = "Small";
            //
            // tbLabelSize
            //
            this.tbLabelSize.BackColor = System.Drawing.Color.White;
            this.tbLabelSize.LargeChange = 1;
            this.tbLabelSize.Location = new System.Drawing.Point(40, 36);
            this.tbLabelSize.Maximum = 3;
            this.tbLabelSize.Minimum = 1;
            this.tbLabelSize.Name = "tbLabelSize";
            this.tbLabelSize.Size = new System.Drawing.Size(147, 45);
            this.tbLabelSize.TabIndex = 3;
            this.tbLabelSize.Value = 2;
            this.tbLabelSize.Scroll += new System.EventHandler(this.HandleLabelSizeScroll);
            //
            // grpColors
            //
            grpColors.Controls.Add(this.btnBackMarkups);
            grpColors.Controls.Add(this.btnOutlineMarkups);
            grpColors.Controls.Add(this.lblColorMarkups);
            grpColors.Controls.Add(this.btnBackRentals);
            grpColors.Controls.Add(this.btnBackListings);
            grpColors.Controls.Add(this.btnBackSales);
            grpColors.Controls.Add(this.btnBackSubject);
            grpColors.Controls.Add(lblColorBack);
            grpColors.Controls.Add(this.btnTextRentals);
            grpColors.Controls.Add(this.btnTextListings);
            grpColors.Controls.Add(this.btnTextSales);
            grpColors.Controls.Add(this.btnTextSubject);
            grpColors.Controls.Add(lblColorText);
            grpColors.Controls.Add(lblColorOutline);
            grpColors.Controls.Add(this.btnOutlineRentals);
            grpColors.Controls.Add(this.btnOutlineListings);
            grpColors.Controls.Add(this.btnOutlineSales);
            grpColors.Controls.Add(lblColorRentals);
            grpColors.Controls.Add(lblColorListings);
            grpColors.Controls.Add(lblColorSales);
            grpColors.Controls.Add(this.lblColorSubject);
            grpColors.Controls.Add(this.btnOutlineSubject);
            grpColors.Location = new System.Drawing.Point(283, 6);
            grpColors.Name = "grpColors";
            grpColors.Size = new System.Drawing.Size(319, 190);
            grpColors.TabIndex = 4;
            grpColors.TabStop = false;
            grpColors.Text = "Colors";
            //
            // btnBackMarkups
            //
            this.btnBackMarkups.BackColor = System.Drawing.Color.Yellow;
            this.btnBackMarkups.Location = new System.Drawing.Point(232, 153);
            this.btnBackMarkups.Name = "btnBackMarkups";
            this.btnBackMarkups.Size = new System.Drawing.Size(75, 23);
            this.btnBackMarkups.TabIndex = 22;
            this.btnBackMarkups.Tag = "BackColor";
            this.btnBackMarkups.UseVisualStyleBackColor = false;
            this.btnBackMarkups.Click += new System.EventHandler(this.btnColorMarkups_Click);
            //
            // btnOutlineMarkups
            //
            this.btnOutlineMarkups.BackColor = System.Drawing.Color.Black;
            this.btnOutlineMarkups.Location = new System.Drawing.Point(70, 153);
            this.btnOutlineMarkups.Name = "btnOutlineMarkups";
            this.btnOutlineMarkups.Size = new System.Drawing.Size(75, 23);
            this.btnOutlineMarkups.TabIndex = 21;
            this.btnOutlineMarkups.Tag = "ForeColor";
            this.btnOutlineMarkups.UseVisualStyleBackColor = false;
            this.btnOutlineMarkups.Click += new System.EventHandler(this.btnColorMarkups_Click);
            //
            // lblColorMarkups
            //
            this.lblColorMarkups.AutoSize = true;
            this.lblColorMarkups.Location = new System.Drawing.Point(18, 158);
            this.lblColorMarkups.Name = "lblColorMarkups";
            this.lblColorMarkups.Size = new System.Drawing.Size(51, 13);
            this.lblColorMarkups.TabIndex = 20;
            this.lblColorMarkups.Text = "&Markups:";
            //
            // btnBackRentals
            //
            this.btnBackRentals.BackColor = System.Drawing.Color.White;
            this.btnBackRentals.Location = new System.Drawing.Point(232, 124);
            this.btnBackRentals.Name = "btnBackRentals";
            this.btnBackRentals.Size = new System.Drawing.Size(75, 23);
            this.btnBackRentals.TabIndex = 19;
            this.btnBackRentals.UseVisualStyleBackColor = false;
            this.btnBackRentals.Click += new System.EventHandler(this.HandleBackColorClick);
            //
            // btnBackListings
            //
            this.btnBackListings.BackColor = System.Drawing.Color.White;
            this.btnBackListings.Location = new System.Drawing.Point(232, 94);
            this.btnBackListings.Name = "btnBackListings";
            this.btnBackListings.Size = new System.Drawing.Size(75, 23);
            this.btnBackListings.TabIndex = 15;
            this.btnBackListings.UseVisualStyleBackColor = false;
            this.btnBackListings.Click += new System.EventHandler(this.HandleBackColorClick);
            //
            // btnBackSales
            //
            this.btnBackSales.BackColor = System.Drawing.Color.White;
            this.btnBackSales.Location = new System.Drawing.Point(232, 65);
            this.btnBackSales.Name = "btnBackSales";
            this.btnBackSales.Size = new System.Drawing.Size(75, 23);
            this.btnBackSales.TabIndex = 11;
            this.btnBackSales.UseVisualStyleBackColor = false;
            this.btnBackSales.Click += new System.EventHandler(this.HandleBackColorClick);
            //
            // btnBackSubject
            //
            this.btnBackSubject.BackColor = System.Drawing.Color.White;
            this.btnBackSubject.Location = new System.Drawing.Point(232, 36);
            this.btnBackSubject.Name = "btnBackSubject";
            this.btnBackSubject.Size = new System.Drawing.Size(75, 23);
            this.btnBackSubject.TabIndex = 7;
            this.btnBackSubject.UseVisualStyleBackColor = false;
            this.btnBackSubject.Click += new System.EventHandler(this.HandleBackColorClick);
            //
            // lblColorBack
            //
            lblColorBack.Location = new System.Drawing.Point(232, 20);
            lblColorBack.Name = "lblColorBack";
            lblColorBack.Size = new System.Drawing.Size(75, 13);
            lblColorBack.TabIndex = 19;
            lblColorBack.Text = "Background";
            lblColorBack.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // btnTextRentals
            //
            this.btnTextRentals.BackColor = System.Drawing.Color.Black;
            this.btnTextRentals.Location = new System.Drawing.Point(151, 124);
            this.btnTextRentals.Name = "btnTextRentals";
            this.btnTextRentals.Size = new System.Drawing.Size(75, 23);
            this.btnTextRentals.TabIndex = 18;
            this.btnTextRentals.UseVisualStyleBackColor = false;
            this.btnTextRentals.Click += new System.EventHandler(this.HandleTextColorClick);
            //
            // btnTextListings
            //
            this.btnTextListings.BackColor = System.Drawing.Color.Black;
            this.btnTextListings.Location = new System.Drawing.Point(151, 94);
            this.btnTextListings.Name = "btnTextListings";
            this.btnTextListings.Size = new System.Drawing.Size(75, 23);
            this.btnTextListings.TabIndex = 14;
            this.btnTextListings.UseVisualStyleBackColor = false;
            this.btnTextListings.Click += new System.EventHandler(this.HandleTextColorClick);
            //
            // btnTextSales
            //
            this.btnTextSales.BackColor = System.Drawing.Color.Black;
            this.btnTextSales.Location = new System.Drawing.Point(151, 65);
            this.btnTextSales.Name = "btnTextSales";
            this.btnTextSales.Size = new System.Drawing.Size(75, 23);
            this.btnTextSales.TabIndex = 10;
            this.btnTextSales.UseVisualStyleBackColor = false;
            this.btnTextSales.Click += new System.EventHandler(this.HandleTextColorClick);
            //
            // btnTextSubject
            //
            this.btnTextSubject.BackColor = System.Drawing.Color.Black;
            this.btnTextSubject.Location = new System.Drawing.Point(151, 36);
            this.btnTextSubject.Name = "btnTextSubject";
            this.btnTextSubject.Size = new System.Drawing.Size(75, 23);
            this.btnTextSubject.TabIndex = 6;
            this.btnTextSubject.UseVisualStyleBackColor = false;
            this.btnTextSubject.Click += new System.EventHandler(this.HandleTextColorClick);
            //
            // lblColorText
            //
            lblColorText.Location = new System.Drawing.Point(151, 20);
            lblColorText.Name = "lblColorText";
            lblColorText.Size = new System.Drawing.Size(75, 13);
            lblColorText.TabIndex = 2;
            lblColorText.Text = "Text";
            lblColorText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // lblColorOutline
            //
            lblColorOutline.Location = new System.Drawing.Point(70, 20);
            lblColorOutline.Name = "lblColorOutline";
            lblColorOutline.Size = new System.Drawing.Size(75, 13);
            lblColorOutline.TabIndex = 0;
            lblColorOutline.Text = "Outline";
            lblColorOutline.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // btnOutlineRentals
            //
            this.btnOutlineRentals.BackColor = System.Drawing.Color.SteelBlue;
            this.btnOutlineRentals.Location = new System.Drawing.Point(70, 124);
            this.btnOutlineRentals.Name = "btnOutlineRentals";
            this.btnOutlineRentals.Size = new System.Drawing.Size(75, 23);
            this.btnOutlineRentals.TabIndex = 16;
            this.btnOutlineRentals.UseVisualStyleBackColor = false;
            this.btnOutlineRentals.Click += new System.EventHandler(this.HandleOutlineColorClick);
            //
            // btnOutlineListings
            //
            this.btnOutlineListings.BackColor = System.Drawing.Color.ForestGreen;
            this.btnOutlineListings.Location = new System.Drawing.Point(70, 95);
            this.btnOutlineListings.Name = "btnOutlineListings";
            this.btnOutlineListings.Size = new System.Drawing.Size(75, 23);
            this.btnOutlineListings.TabIndex = 12;
            this.btnOutlineListings.UseVisualStyleBackColor = false;
            this.btnOutlineListings.Click += new System.EventHandler(this.HandleOutlineColorClick);
            //
            // btnOutlineSales
            //
            this.btnOutlineSales.BackColor = System.Drawing.Color.Goldenrod;
            this.btnOutlineSales.Location = new System.Drawing.Point(70, 65);
            this.btnOutlineSales.Name = "btnOutlineSales";
            this.btnOutlineSales.Size = new System.Drawing.Size(75, 23);
            this.btnOutlineSales.TabIndex = 8;
            this.btnOutlineSales.UseVisualStyleBackColor = false;
            this.btnOutlineSales.Click += new System.EventHandler(this.HandleOutlineColorClick);
            //
            // lblColorRentals
            //
            lblColorRentals.AutoSize = true;
            lblColorRentals.Location = new System.Drawing.Point(18, 128);
            lblColorRentals.Name = "lblColorRentals";
            lblColorRentals.Size = new System.Drawing.Size(46, 13);
            lblColorRentals.TabIndex = 15;
            lblColorRentals.Text = "&Rentals:";
            //
            // lblColorListings
            //
            lblColorListings.AutoSize = true;
            lblColorListings.Location = new System.Drawing.Point(18, 100);
            lblColorListings.Name = "lblColorListings";
            lblColorListings.Size = new System.Drawing.Size(45, 13);
            lblColorListings.TabIndex = 11;
            lblColorListings.Text = "&Listings:";
            //
            // lblColorSales
            //
            lblColorSales.AutoSize = true;
            lblColorSales.Location = new System.Drawing.Point(18, 70);
            lblColorSales.Name = "lblColorSales";
            lblColorSales.Size = new System.Drawing.Size(36, 13);
            lblColorSales.TabIndex = 7;
            lblColorSales.Text = "&Sales:";
            //
            // lblColorSubject
            //
            this.lblColorSubject.AutoSize = true;
            this.lblColorSubject.Location = new System.Drawing.Point(18, 41);
            this.lblColorSubject.Name = "lblColorSubject";
            this.lblColorSubject.Size = new System.Drawing.Size(46, 13);
            this.lblColorSubject.TabIndex = 3;
            this.lblColorSubject.Text = "S&ubject:";
            //
            // btnOutlineSubject
            //
            this.btnOutlineSubject.BackColor = System.Drawing.Color.Maroon;
            this.btnOutlineSubject.Location = new System.Drawing.Point(70, 36);
            this.btnOutlineSubject.Name = "btnOutlineSubject";
            this.btnOutlineSubject.Size = new System.Drawing.Size(75, 23);
            this.btnOutlineSubject.TabIndex = 4;
            this.btnOutlineSubject.UseVisualStyleBackColor = false;
            this.btnOutlineSubject.Click += new System.EventHandler(this.HandleOutlineColorClick);
            //
            // grpLabelType
            //
            grpLabelType.Controls.Add(this.radArrowLabels);
            grpLabelType.Controls.Add(this.radBalloonLabels);
            grpLabelType.Location = new System.Drawing.Point(8, 95);
            grpLabelType.Name = "grpLabelType";
            grpLabelType.Size = new System.Drawing.Size(269, 72);
            grpLabelType.TabIndex = 1;
            grpLabelType.TabStop = false;
            grpLabelType.Text = "Label Type";
            //
            // radArrowLabels
            //
            this.radArrowLabels.AutoSize = true;
            this.radArrowLabels.Location = new System.Drawing.Point(15, 43);
            this.radArrowLabels.Name = "radArrowLabels";
            this.radArrowLabels.Size = new System.Drawing.Size(57, 17);
            this.radArrowLabels.TabIndex = 1;
            this.radArrowLabels.Text = "&Arrows";
            this.radArrowLabels.UseVisualStyleBackColor = true;
            this.radArrowLabels.Click += new System.EventHandler(this.HandleLabelTypeClick);
            //
            // radBalloonLabels
            //
            this.radBalloonLabels.AutoSize = true;
            this.radBalloonLabels.Checked = true;
            this.radBalloonLabels.Location = new System.Drawing.Point(15, 20);
            this.radBalloonLabels.Name = "radBalloonLabels";
            this.radBalloonLabels.Size = new System.Drawing.Size(65, 17);
            this.radBalloonLabels.TabIndex = 0;
            this.radBalloonLabels.TabStop = true;
            this.radBalloonLabels.Text = "&Balloons";
            this.radBalloonLabels.UseVisualStyleBackColor = true;
            this.radBalloonLabels.Click += new System.EventHandler(this.HandleLabelTypeClick);
            //
            // mapThumbnail
            //
            this.mapThumbnail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mapThumbnail.Location = new System.Drawing.Point(5, 0);
            this.mapThumbnail.MapControl = null;
            this.mapThumbnail.Margin = new System.Windows.Forms.Padding(0);
            this.mapThumbnail.Name = "mapThumbnail";
            this.mapThumbnail.Size = new System.Drawing.Size(155, 200);
            this.mapThumbnail.TabIndex = 0;
            this.mapThumbnail.TabStop = false;
            //
            // pnlThumbnail
            //
            pnlThumbnail.Controls.Add(this.mapThumbnail);
            pnlThumbnail.Dock = System.Windows.Forms.DockStyle.Top;
            pnlThumbnail.Location = new System.Drawing.Point(0, 0);
            pnlThumbnail.Name = "pnlThumbnail";
            pnlThumbnail.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            pnlThumbnail.Size = new System.Drawing.Size(160, 200);
            pnlThumbnail.TabIndex = 4;
            //
            // toolStripMarkup
            //
            this.toolStripMarkup.BackColor = System.Drawing.Color.Transparent;
            this.toolStripMarkup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripMarkup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripLabelMarkupTools,
            this.toolStripButtonMarkupPolygon,
            this.toolStripButtonMarkupEraser});
            this.toolStripMarkup.Location = new System.Drawing.Point(0, 0);
            this.toolStripMarkup.Name = "toolStripMarkup";
            this.toolStripMarkup.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripMarkup.Size = new System.Drawing.Size(610, 25);
            this.toolStripMarkup.TabIndex = 9;
            this.toolStripMarkup.Text = "toolStrip1";
            this.toolStripMarkup.Click += new System.EventHandler(this.toolStripButtonMarkupTool_Click);
            //
            // toolStripLabelMarkupTools
            //
            toolStripLabelMarkupTools.Name = "toolStripLabelMarkupTools";
            toolStripLabelMarkupTools.Size = new System.Drawing.Size(150, 22);
            toolStripLabelMarkupTools.Text = "Neighborhood Boundaries:";
            //
            // toolStripButtonMarkupPolygon
            //
            this.toolStripButtonMarkupPolygon.CheckOnClick = true;
            this.toolStripButtonMarkupPolygon.Image = global::Service.Mapping.Forms.Properties.Resources.MarkupPolygon;
            this.toolStripButtonMarkupPolygon.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonMarkupPolygon.Name = "toolStripButtonMarkupPolygon";
            this.toolStripButtonMarkupPolygon.Size = new System.Drawing.Size(61, 22);
            this.toolStripButtonMarkupPolygon.Tag = "MarkupPolygon";
            this.toolStripButtonMarkupPolygon.Text = "Create";
            this.toolStripButtonMarkupPolygon.Click += new System.EventHandler(this.toolStripButtonMarkupTool_Click);
            //
            // toolStripButtonMarkupEraser
            //
            this.toolStripButtonMarkupEraser.CheckOnClick = true;
            this.toolStripButtonMarkupEraser.Image = global::Service.Mapping.Forms.Properties.Resources.MarkupEraser;
            this.toolStripButtonMarkupEraser.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonMarkupEraser.Name = "toolStripButtonMarkupEraser";
            this.toolStripButtonMarkupEraser.Size = new System.Drawing.Size(60, 22);
            this.toolStripButtonMarkupEraser.Tag = "MarkupEraser";
            this.toolStripButtonMarkupEraser.Text = "Delete";
            this.toolStripButtonMarkupEraser.Click += new System.EventHandler(this.toolStripButtonMarkupTool_Click);
            //
            // busyProgressBar
            //
            this.busyProgressBar.Location = new System.Drawing.Point(22, 38);
            this.busyProgressBar.Name = "busyProgressBar";
            this.busyProgressBar.Size = new System.Drawing.Size(225, 23);
            this.busyProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.busyProgressBar.TabIndex = 0;
            //
            // grpBalloonOptions
            //
            this.grpBalloonOptions.Controls.Add(this.chkShowPrices);
            this.grpBalloonOptions.Controls.Add(this.chkShowProximity);
            this.grpBalloonOptions.Controls.Add(this.chkShowAPN);
            this.grpBalloonOptions.Controls.Add(this.chkShowThumbnails);
            this.grpBalloonOptions.Location = new System.Drawing.Point(8, 173);
            this.grpBalloonOptions.Name = "grpBalloonOptions";
            this.grpBalloonOptions.Size = new System.Drawing.Size(269, 117);
            this.grpBalloonOptions.TabIndex = 2;
            this.grpBalloonOptions.TabStop = false;
            this.grpBalloonOptions.Text = "Balloon Options";
            //
            // chkShowPrices
            //
            this.chkShowPrices.AutoSize = true;
            this.chkShowPrices.Checked = true;
            this.chkShowPrices.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShowPrices.Location = new System.Drawing.Point(15, 89);
            this.chkShowPrices.Name = "chkShowPrices";
            this.chkShowPrices.Size = new System.Drawing.Size(129, 17);
            this.chkShowPrices.TabIndex = 3;
            this.chkShowPrices.Text = "Show Pri&ce on Labels";
            this.chkShowPrices.UseVisualStyleBackColor = true;
            this.chkShowPrices.Click += new System.EventHandler(this.HandleShowPricesClick);
            //
            // chkShowProximity
            //
            this.chkShowProximity.AutoSize = true;
            this.chkShowProximity.Checked = true;
            this.chkShowProximity.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShowProximity.Location = new System.Drawing.Point(15, 43);
            this.chkShowProximity.Name = "chkShowProximity";
            this.chkShowProximity.Size = new System.Drawing.Size(148, 17);
            this.chkShowProximity.TabIndex = 1;
            this.chkShowProximity.Text = "Show Pr&oximity to Subject";
            this.chkShowProximity.UseVisualStyleBackColor = true;
            this.chkShowProximity.Click += new System.EventHandler(this.HandleShowProximityClick);
            //
            // chkShowAPN
            //
            this.chkShowAPN.AutoSize = true;
            this.chkShowAPN.Checked = true;
            this.chkShowAPN.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShowAPN.Location = new System.Drawing.Point(15, 66);
            this.chkShowAPN.Name = "chkShowAPN";
            this.chkShowAPN.Size = new System.Drawing.Size(232, 17);
            this.chkShowAPN.TabIndex = 2;
            this.chkShowAPN.Text = "Show Ass&essor\'s Parcel Number on Subject";
            this.chkShowAPN.UseVisualStyleBackColor = true;
            this.chkShowAPN.Click += new System.EventHandler(this.HandleShowAssessorsParcelNumberClick);
            //
            // chkShowThumbnails
            //
            this.chkShowThumbnails.AutoSize = true;
            this.chkShowThumbnails.Checked = true;
            this.chkShowThumbnails.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShowThumbnails.Location = new System.Drawing.Point(15, 20);
            this.chkShowThumbnails.Name = "chkShowThumbnails";
            this.chkShowThumbnails.Size = new System.Drawing.Size(152, 17);
            this.chkShowThumbnails.TabIndex = 0;
            this.chkShowThumbnails.Text = "Show &Property Thumbnails";
            this.chkShowThumbnails.UseVisualStyleBackColor = true;
            this.chkShowThumbnails.Click += new System.EventHandler(this.HandleShowThumbnailsClick);
            //
            // busyLabel
            //
            this.busyLabel.AutoSize = true;
            this.busyLabel.Location = new System.Drawing.Point(19, 14);
            this.busyLabel.Name = "busyLabel";
            this.busyLabel.Size = new System.Drawing.Size(64, 13);
            this.busyLabel.TabIndex = 1;
            this.busyLabel.Text = "Please wait.";
            //
            // tcWorkspace
            //
            this.tcWorkspace.Controls.Add(this.tabAddresses);
            this.tcWorkspace.Controls.Add(this.tabPreferences);
            this.tcWorkspace.Controls.Add(this.tabLayout);
            this.tcWorkspace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcWorkspace.Location = new System.Drawing.Point(0, 3);
            this.tcWorkspace.Name = "tcWorkspace";
            this.tcWorkspace.SelectedIndex = 0;
            this.tcWorkspace.Size = new System.Drawing.Size(784, 461);
            this.tcWorkspace.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tcWorkspace.TabIndex = 0;
            this.tcWorkspace.SelectedIndexChanged += new System.EventHandler(this.HandleTabControlSelectedIndexChanged);
            //
            // tabAddresses
            //
            this.tabAddresses.BackColor = System.Drawing.Color.White;
            this.tabAddresses.Controls.Add(this.grdAddresses);
            this.tabAddresses.Controls.Add(pnlAddressOptions);
            this.tabAddresses.Location = new System.Drawing.Point(4, 22);
            this.tabAddresses.Name = "tabAddresses";
            this.tabAddresses.Padding = new System.Windows.Forms.Padding(3);
            this.tabAddresses.Size = new System.Drawing.Size(776, 435);
            this.tabAddresses.TabIndex = 0;
            this.tabAddresses.Text = "Addresses";
            //
            // tabPreferences
            //
            this.tabPreferences.BackColor = System.Drawing.Color.White;
            this.tabPreferences.Controls.Add(this.grpMarkupOptions);
            this.tabPreferences.Controls.Add(this.grpGeocodeOptions);
            this.tabPreferences.Controls.Add(this.grpTransferOptions);
            this.tabPreferences.Controls.Add(grpLabelSize);
            this.tabPreferences.Controls.Add(grpColors);
            this.tabPreferences.Controls.Add(this.grpBalloonOptions);
            this.tabPreferences.Controls.Add(grpLabelType);
            this.tabPreferences.Location = new System.Drawing.Point(4, 22);
            this.tabPreferences.Name = "tabPreferences";
            this.tabPreferences.Padding = new System.Windows.Forms.Padding(3);
            this.tabPreferences.Size = new System.Drawing.Size(776, 435);
            this.tabPreferences.TabIndex = 3;
            this.tabPreferences.Text = "Preferences";
            //
            // grpMarkupOptions
            //
            this.grpMarkupOptions.Controls.Add(this.numMarkupOpacity);
            this.grpMarkupOptions.Controls.Add(this.cmboMarkupBorderSize);
            this.grpMarkupOptions.Controls.Add(this.lblMarkupBorderSize);
            this.grpMarkupOptions.Controls.Add(this.lblMarkupOpacity);
            this.grpMarkupOptions.Location = new System.Drawing.Point(8, 296);
            this.grpMarkupOptions.Name = "grpMarkupOptions";
            this.grpMarkupOptions.Size = new System.Drawing.Size(269, 80);
            this.grpMarkupOptions.TabIndex = 3;
            this.grpMarkupOptions.TabStop = false;
            this.grpMarkupOptions.Text = "Markup Options";
            //
            // numMarkupOpacity
            //
            this.numMarkupOpacity.Location = new System.Drawing.Point(88, 46);
            this.numMarkupOpacity.Name = "numMarkupOpacity";
            this.numMarkupOpacity.Size = new System.Drawing.Size(99, 20);
            this.numMarkupOpacity.TabIndex = 3;
            this.numMarkupOpacity.Tag = "Opacity";
            this.numMarkupOpacity.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numMarkupOpacity.ValueChanged += new System.EventHandler(this.numMarkupOpacity_ValueChanged);
            //
            // cmboMarkupBorderSize
            //
            this.cmboMarkupBorderSize.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmboMarkupBorderSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmboMarkupBorderSize.FormattingEnabled = true;
            this.cmboMarkupBorderSize.Items.AddRange(new object[] {
            "1",
            "2",
            "3"});
            this.cmboMarkupBorderSize.Location = new System.Drawing.Point(88, 19);
            this.cmboMarkupBorderSize.Name = "cmboMarkupBorderSize";
            this.cmboMarkupBorderSize.Size = new System.Drawing.Size(99, 21);
            this.cmboMarkupBorderSize.TabIndex = 1;
            this.cmboMarkupBorderSize.Tag = "BorderSize";
            this.cmboMarkupBorderSize.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmboMarkupBorderSize_DrawItem);
            this.cmboMarkupBorderSize.SelectedValueChanged += new System.EventHandler(this.cmboMarkupBorderSize_SelectedValueChanged);
            //
            // lblMarkupBorderSize
            //
            this.lblMarkupBorderSize.AutoSize = true;
            this.lblMarkupBorderSize.Location = new System.Drawing.Point(18, 22);
            this.lblMarkupBorderSize.Name = "lblMarkupBorderSize";
            this.lblMarkupBorderSize.Size = new System.Drawing.Size(64, 13);
            this.lblMarkupBorderSize.TabIndex = 0;
            this.lblMarkupBorderSize.Text = "Border S&ize:";
            //
            // lblMarkupOpacity
            //
            this.lblMarkupOpacity.AutoSize = true;
            this.lblMarkupOpacity.Location = new System.Drawing.Point(18, 48);
            this.lblMarkupOpacity.Name = "lblMarkupOpacity";
            this.lblMarkupOpacity.Size = new System.Drawing.Size(46, 13);
            this.lblMarkupOpacity.TabIndex = 2;
            this.lblMarkupOpacity.Text = "Opacit&y:";
            //
            // grpGeocodeOptions
            //
            this.grpGeocodeOptions.Controls.Add(this.chkScrubAddresses);
            this.grpGeocodeOptions.Location = new System.Drawing.Point(283, 202);
            this.grpGeocodeOptions.Name = "grpGeocodeOptions";
            this.grpGeocodeOptions.Size = new System.Drawing.Size(319, 54);
            this.grpGeocodeOptions.TabIndex = 5;
            this.grpGeocodeOptions.TabStop = false;
            this.grpGeocodeOptions.Text = "Geocode Options";
            //
            // chkScrubAddresses
            //
            this.chkScrubAddresses.AutoSize = true;
            this.chkScrubAddresses.Location = new System.Drawing.Point(21, 19);
            this.chkScrubAddresses.Name = "chkScrubAddresses";
            this.chkScrubAddresses.Size = new System.Drawing.Size(254, 17);
            this.chkScrubAddresses.TabIndex = 0;
            this.chkScrubAddresses.Text = "Reformat A&ddresses into USPS Standard Format";
            this.chkScrubAddresses.UseVisualStyleBackColor = true;
            this.chkScrubAddresses.Click += new System.EventHandler(this.HandleScrubAddressesCheckboxClick);
            //
            // grpTransferOptions
            //
            this.grpTransferOptions.Controls.Add(this.chkTransferProximities);
            this.grpTransferOptions.Location = new System.Drawing.Point(283, 262);
            this.grpTransferOptions.Name = "grpTransferOptions";
            this.grpTransferOptions.Size = new System.Drawing.Size(319, 54);
            this.grpTransferOptions.TabIndex = 6;
            this.grpTransferOptions.TabStop = false;
            this.grpTransferOptions.Text = "Report Transfer Options";
            //
            // chkTransferProximities
            //
            this.chkTransferProximities.AutoSize = true;
            this.chkTransferProximities.Checked = true;
            this.chkTransferProximities.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkTransferProximities.Location = new System.Drawing.Point(21, 19);
            this.chkTransferProximities.Name = "chkTransferProximities";
            this.chkTransferProximities.Size = new System.Drawing.Size(117, 17);
            this.chkTransferProximities.TabIndex = 1;
            this.chkTransferProximities.Text = "&Transfer Proximities";
            this.chkTransferProximities.UseVisualStyleBackColor = true;
            this.chkTransferProximities.Click += new System.EventHandler(this.HandleTransferProximitiesClick);
            //
            // tabLayout
            //
            this.tabLayout.BackColor = System.Drawing.Color.White;
            this.tabLayout.Controls.Add(this.busyContainingPanel);
            this.tabLayout.Controls.Add(this.mapLayout);
            this.tabLayout.Controls.Add(this.pnlMarkup);
            this.tabLayout.Controls.Add(this.pnlRight);
            this.tabLayout.Controls.Add(this.pnlMapControls);
            this.tabLayout.Location = new System.Drawing.Point(4, 22);
            this.tabLayout.Name = "tabLayout";
            this.tabLayout.Padding = new System.Windows.Forms.Padding(3);
            this.tabLayout.Size = new System.Drawing.Size(776, 435);
            this.tabLayout.TabIndex = 1;
            this.tabLayout.Text = "Map";
            //
            // busyContainingPanel
            //
            this.busyContainingPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.busyContainingPanel.Controls.Add(this.busyPanel);
            this.busyContainingPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.busyContainingPanel.Location = new System.Drawing.Point(3, 34);
            this.busyContainingPanel.Name = "busyContainingPanel";
            this.busyContainingPanel.Size = new System.Drawing.Size(610, 353);
            this.busyContainingPanel.TabIndex = 1;
            this.busyContainingPanel.Visible = false;
            this.busyContainingPanel.SizeChanged += new System.EventHandler(this.HandleBusyContainingPanelSizeChanged);
            //
            // busyPanel
            //
            this.busyPanel.Controls.Add(this.busyLabel);
            this.busyPanel.Controls.Add(this.busyProgressBar);
            this.busyPanel.Location = new System.Drawing.Point(170, 165);
            this.busyPanel.Name = "busyPanel";
            this.busyPanel.Size = new System.Drawing.Size(270, 118);
            this.busyPanel.TabIndex = 2;
            //
            // mapLayout
            //
            this.mapLayout.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mapLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mapLayout.Location = new System.Drawing.Point(3, 34);
            this.mapLayout.MapSize = new System.Drawing.Size(416, 530);
            this.mapLayout.Name = "mapLayout";
            this.mapLayout.ScrollPosition = new System.Drawing.Point(0, 0);
            this.mapLayout.Size = new System.Drawing.Size(610, 353);
            this.mapLayout.TabIndex = 3;
            this.mapLayout.OnReady += new System.EventHandler<Service.Mapping.Lib.OnReadyEventArgs>(this.HandleMapReady);
            this.mapLayout.OnUserInputEnabled += new System.EventHandler(this.HandleUserInputEnabled);
            this.mapLayout.OnUserInputDisabled += new System.EventHandler(this.HandleUserInputDisabled);
            this.mapLayout.OnUndoDataAvailable += new System.EventHandler(this.HandleUndoDataAvailable);
            this.mapLayout.OnLoadingError += new System.EventHandler<Service.Mapping.Lib.OnLoadingErrorEventArgs>(this.HandleLoadingError);
            this.mapLayout.MapImageChanged += new System.EventHandler(this.mapLayout_MapImageChanged);
            //
            // pnlMarkup
            //
            this.pnlMarkup.Controls.Add(this.lblStatus);
            this.pnlMarkup.Controls.Add(this.toolStripMarkup);
            this.pnlMarkup.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlMarkup.Location = new System.Drawing.Point(3, 387);
            this.pnlMarkup.Name = "pnlMarkup";
            this.pnlMarkup.Size = new System.Drawing.Size(610, 45);
            this.pnlMarkup.TabIndex = 4;
            //
            // lblStatus
            //
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblStatus.Location = new System.Drawing.Point(0, 25);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(610, 13);
            this.lblStatus.TabIndex = 0;
            //
            // pnlRight
            //
            this.pnlRight.BackColor = System.Drawing.Color.White;
            this.pnlRight.Controls.Add(this.pnlTransfer);
            this.pnlRight.Controls.Add(pnlThumbnail);
            this.pnlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlRight.Location = new System.Drawing.Point(613, 34);
            this.pnlRight.Name = "pnlRight";
            this.pnlRight.Size = new System.Drawing.Size(160, 398);
            this.pnlRight.TabIndex = 2;
            //
            // pnlTransfer
            //
            this.pnlTransfer.AutoSize = true;
            this.pnlTransfer.Controls.Add(this.btnSave);
            this.pnlTransfer.Controls.Add(this.btnCopy);
            this.pnlTransfer.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTransfer.Location = new System.Drawing.Point(0, 200);
            this.pnlTransfer.Name = "pnlTransfer";
            this.pnlTransfer.Size = new System.Drawing.Size(160, 58);
            this.pnlTransfer.TabIndex = 3;
            //
            // btnSave
            //
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(3, 33);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(152, 22);
            this.btnSave.TabIndex = 6;
            this.btnSave.Text = "&Save To File";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.HandleSaveClick);
            //
            // btnCopy
            //
            this.btnCopy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCopy.Location = new System.Drawing.Point(3, 3);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(154, 24);
            this.btnCopy.TabIndex = 5;
            this.btnCopy.Text = "&Copy To Clipboard";
            this.btnCopy.UseVisualStyleBackColor = true;
            this.btnCopy.Click += new System.EventHandler(this.HandleCopyClick);
            //
            // pnlMapControls
            //
            this.pnlMapControls.BackColor = System.Drawing.Color.White;
            this.pnlMapControls.Controls.Add(this.btnUndo);
            this.pnlMapControls.Controls.Add(this.radAerialView);
            this.pnlMapControls.Controls.Add(this.radRoadView);
            this.pnlMapControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlMapControls.Location = new System.Drawing.Point(3, 3);
            this.pnlMapControls.Name = "pnlMapControls";
            this.pnlMapControls.Size = new System.Drawing.Size(770, 31);
            this.pnlMapControls.TabIndex = 0;
            //
            // btnUndo
            //
            this.btnUndo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUndo.AutoSize = true;
            this.btnUndo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnUndo.Enabled = false;
            this.btnUndo.Location = new System.Drawing.Point(568, 3);
            this.btnUndo.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.btnUndo.Name = "btnUndo";
            this.btnUndo.Size = new System.Drawing.Size(43, 23);
            this.btnUndo.TabIndex = 6;
            this.btnUndo.Text = "&Undo";
            this.btnUndo.UseVisualStyleBackColor = true;
            this.btnUndo.Click += new System.EventHandler(this.HandleUndoClick);
            //
            // radAerialView
            //
            this.radAerialView.AutoSize = true;
            this.radAerialView.Location = new System.Drawing.Point(55, 6);
            this.radAerialView.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.radAerialView.Name = "radAerialView";
            this.radAerialView.Size = new System.Drawing.Size(51, 17);
            this.radAerialView.TabIndex = 1;
            this.radAerialView.Text = "&Aerial";
            this.radAerialView.UseVisualStyleBackColor = true;
            this.radAerialView.Click += new System.EventHandler(this.HandleViewClick);
            //
            // radRoadView
            //
            this.radRoadView.AutoSize = true;
            this.radRoadView.Checked = true;
            this.radRoadView.Location = new System.Drawing.Point(4, 6);
            this.radRoadView.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.radRoadView.Name = "radRoadView";
            this.radRoadView.Size = new System.Drawing.Size(51, 17);
            this.radRoadView.TabIndex = 0;
            this.radRoadView.TabStop = true;
            this.radRoadView.Text = "&Road";
            this.radRoadView.UseVisualStyleBackColor = true;
            this.radRoadView.Click += new System.EventHandler(this.HandleViewClick);
            //
            // dlgSaveFile
            //
            this.dlgSaveFile.FileName = "Map";
            this.dlgSaveFile.Filter = "24-bit Bitmap (*.bmp)|*.bmp|JPEG (*.jpg)|*.jpg|PNG (*.png)|*.png";
            this.dlgSaveFile.Title = "Save To File";
            this.dlgSaveFile.FileOk += new System.ComponentModel.CancelEventHandler(this.HandleSaveFileOk);
            //
            // clipboardTimer
            //
            this.clipboardTimer.Interval = 2000;
            this.clipboardTimer.Tick += new System.EventHandler(this.HandleClipboardTimerTick);
            //
            // saveFileTimer
            //
            this.saveFileTimer.Interval = 2000;
            this.saveFileTimer.Tick += new System.EventHandler(this.HandleSaveFileTimerTick);
            //
            // MainForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(784, 464);
            this.Controls.Add(this.tcWorkspace);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(800, 500);
            this.Name = "MainForm";
            this.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Location Map";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            pnlAddressOptions.ResumeLayout(false);
            pnlAddressOptions.PerformLayout();
            this.pnlSalesCaptions.ResumeLayout(false);
            this.pnlSalesCaptions.PerformLayout();
            grpLabelSize.ResumeLayout(false);
            grpLabelSize.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbLabelSize)).EndInit();
            grpColors.ResumeLayout(false);
            grpColors.PerformLayout();
            grpLabelType.ResumeLayout(false);
            grpLabelType.PerformLayout();
            pnlThumbnail.ResumeLayout(false);
            this.toolStripMarkup.ResumeLayout(false);
            this.toolStripMarkup.PerformLayout();
            this.grpBalloonOptions.ResumeLayout(false);
            this.grpBalloonOptions.PerformLayout();
            this.tcWorkspace.ResumeLayout(false);
            this.tabAddresses.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdAddresses)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsrcAddresses)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsetLabels)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tblAddresses)).EndInit();
            this.tabPreferences.ResumeLayout(false);
            this.grpMarkupOptions.ResumeLayout(false);
            this.grpMarkupOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMarkupOpacity)).EndInit();
            this.grpGeocodeOptions.ResumeLayout(false);
            this.grpGeocodeOptions.PerformLayout();
            this.grpTransferOptions.ResumeLayout(false);
            this.grpTransferOptions.PerformLayout();
            this.tabLayout.ResumeLayout(false);
            this.busyContainingPanel.ResumeLayout(false);
            this.busyPanel.ResumeLayout(false);
            this.busyPanel.PerformLayout();
            this.pnlMarkup.ResumeLayout(false);
            this.pnlMarkup.PerformLayout();
            this.pnlRight.ResumeLayout(false);
            this.pnlRight.PerformLayout();
            this.pnlTransfer.ResumeLayout(false);
            this.pnlMapControls.ResumeLayout(false);
            this.pnlMapControls.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}

/*
 * Geocodes street addresses and holds appraisal-map data for a Windows Forms mapping application.
 * StreetAddress carries an address with its coordinates and geocode confidence. BingGeoLocator
 * passes it to GeocodeService, which builds a REST query and returns raw Location results; the
 * locator turns those back into StreetAddress objects and, when the result is unclear, uses two
 * dialogs so the user can pick and confirm a match. AppraisalMap and LocationMap store a caption,
 * a form identifier, a preview bitmap and an XML layout, and raise PropertyChanged through a keyed
 * handler list. Program starts the main form with TestSettingsProvider, whose settings take fixed
 * defaults on first read and live only in memory, and GenericJsonSerializer converts objects to
 * and from UTF-8 JSON.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Resources;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
namespace Service.Mapping.Forms
{
    #region  StreetAddress 

    /// <summary>
    /// Value object for one address. LocateAddress may return either a new instance or the caller's
    /// own instance with its coordinates overwritten, so code holding a StreetAddress should expect
    /// it to change after geocoding.
    /// </summary>
    [Description("A physical street address.")]
    public class StreetAddress : ICloneable
    {
        [Description("Street address.")]
        protected string m_Street;
        [Description("Locality (city).")]
        protected string m_Locality;
        [Description("Administrative district (state; province; territory).")]
        protected string m_AdminDistrict;
        [Description("Postal code.")]
        protected string m_PostalCode;
        [Description("Country.")]
        protected string m_Country;
        [Description("Latitude coordinate.")]
        protected double m_Latitude;
        [Description("Longitude coordinate.")]
        protected double m_Longitude;
        [Description("Geocode confidence.")]
        protected string m_Confidence;

        #region  Constructors 

        [Description("Initializes a new instance of the StreetAddress class.")]
        public StreetAddress()
        {
            
            // The default constructor sets every string to String.Empty rather than null.
            // FormattedLine2 relies on this, because it compares fields against String.Empty to
            // decide where separators go.
            m_Street = String.Empty;
            m_Locality = String.Empty;
            m_AdminDistrict = String.Empty;
            m_PostalCode = String.Empty;
            m_Country = String.Empty;
            m_Latitude = 0d;
            m_Longitude = 0d;
            m_Confidence = String.Empty;
        }
        /// <summary>
        /// Stores the arguments exactly as given, including nulls; BuildAddressArray uses this
        /// overload to copy service results field by field.
        /// </summary>
        [Description("Initializes a new instance of the StreetAddress class.")]
        public StreetAddress(string streetAddress, string locality, string adminDistrict, string postalCode, string country, double latitude, double longitude, string confidence)
        {
            
            m_Street = streetAddress;
            m_Locality = locality;
            m_AdminDistrict = adminDistrict;
            m_PostalCode = postalCode;
            m_Country = country;
            m_Latitude = latitude;
            m_Longitude = longitude;
            m_Confidence = confidence;
        }

        #endregion  //  Constructors 
        #region  Methods 

        /// <summary>
        /// Copies all eight fields into a new instance. Strings are immutable and the coordinates
        /// are values, so changing the copy never affects the original.
        /// </summary>
        public object Clone()
        {
            // The object initializer can set the protected fields directly because this code runs
            // inside StreetAddress itself.
            return new StreetAddress { m_Street = this.m_Street, m_Locality = this.m_Locality, m_AdminDistrict = this.m_AdminDistrict, m_PostalCode = this.m_PostalCode, m_Country = this.m_Country, m_Latitude = this.m_Latitude, m_Longitude = this.m_Longitude, m_Confidence = this.m_Confidence };
        }

        #endregion  //  Methods 
        #region  Properties 

        [Description("Street address.")]
        public string Street 
        {
            get { return this.m_Street; }
            set { m_Street = value; }
        }
        [Description("Locality.")]
        public string Locality 
        {
            get { return this.m_Locality; }
            set { m_Locality = value; }
        }
        [Description("Administrative district (state; province; territory).")]
        public string AdminDistrict 
        {
            get { return this.m_AdminDistrict; }
            set { m_AdminDistrict = value; }
        }
        [Description("Postal code.")]
        public string PostalCode 
        {
            get { return this.m_PostalCode; }
            set { m_PostalCode = value; }
        }
        [Description("Country.")]
        public string Country 
        {
            get { return this.m_Country; }
            set { m_Country = value; }
        }
        [Description("Latitude coordinate.")]
        public double Latitude 
        {
            get { return this.m_Latitude; }
            set { m_Latitude = value; }
        }
        [Description("Longitude coordinate.")]
        public double Longitude 
        {
            get { return this.m_Longitude; }
            set { m_Longitude = value; }
        }
        [Description("Geocode confidence.")]
        public string Confidence 
        {
            get { return this.m_Confidence; }
            set { m_Confidence = value; }
        }
        [Description("The formatted first line of a street address.")]
        public virtual string FormattedLine1 
        {
            get { return m_Street; }
        }
        [Description("The formatted second line of a street address.")]
        public virtual string FormattedLine2 
        {
            get
            { 
                // Joins locality, district and postal code. It adds ", " only when text already
                // precedes a nonempty district, and " " only when text precedes a nonempty postal
                // code. For "Springfield", "IL", "62701" the result is "Springfield, IL 62701";
                // with an empty locality it is "IL 62701"; with all three empty it is an empty
                // string.
                string rc = String.Empty;
                rc += m_Locality;
                if (rc != String.Empty && m_AdminDistrict != String.Empty) rc += ", ";
                rc += m_AdminDistrict;
                if (rc != String.Empty && m_PostalCode != String.Empty) rc += " ";
                rc += m_PostalCode;
                return rc;
            }
        }
        /// <summary>
        /// Joins the two formatted lines with a bare "\n", so an empty second line still leaves the
        /// result ending in a newline.
        /// </summary>
        [Description("The formatted full address on two lines.")]
        public virtual string FormattedFullAddress 
        {
            get { return FormattedLine1 + "\n" + FormattedLine2; }
        }
        /// <summary>
        /// Adds the country as a third line after the same two lines. No separator logic applies
        /// here, so an empty country leaves a trailing newline.
        /// </summary>
        [Description("The formatted international address on three lines.")]
        public virtual string FormattedInternationalAddress 
        {
            get { return FormattedLine1 + "\n" + FormattedLine2 + "\n" + m_Country; }
        }

        #endregion  //  Properties 
    }

    #endregion  //  StreetAddress 
    #region  GeoLocator 

    /// <summary>
    /// Base for geocoding providers. It follows the standard dispose pattern and leaves both the
    /// release of resources and the lookup itself to derived classes.
    /// </summary>
    [Description("A device for obtaining Earth coordinates for a given street address.")]
    public abstract class GeoLocator : IDisposable
    {
        #region  Constructors 

        [Description("Initializes a new instance of the GeoLocator class.")]
        public GeoLocator(IWebProxy proxyConfig)
        {
        }
        /// <summary>
        /// The finalizer passes false so that derived Dispose(bool) implementations know other
        /// managed objects may already be finalized and must not be touched.
        /// </summary>
        ~GeoLocator()
        {
            Dispose(false);
        }

        #endregion  //  Constructors 
        #region  Methods 

        /// <summary>
        /// Explicit disposal passes true so managed members get released, then suppresses the
        /// finalizer because nothing is left for it to do.
        /// </summary>
        [Description("Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.")]
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        [Description("Cleans up any resources being used.")]
        protected abstract void Dispose(bool disposing);
        /// <summary>
        /// Implementations return the geocoded address, which may be a different object from the
        /// argument or the argument itself after being updated.
        /// </summary>
        [Description("Locates the specified address in Earth coordinates.")]
        public abstract StreetAddress LocateAddress(StreetAddress address, string credentials);

        #endregion  //  Methods 
    }

    #endregion  //  GeoLocator 
    #region  BingGeoLocator 

    /// <summary>
    /// Geocoder that combines the service call with user prompts. It fetches candidate locations,
    /// converts them to StreetAddress objects, and in LocateAddress decides whether the user must
    /// choose among them.
    /// </summary>
    [Description("A device for obtaining Earth coordinates for a given street address.")]
    public class BingGeoLocator : GeoLocator
    {

        #region  Private Members 

        /// <summary>
        /// The two dialogs and the service are created once per locator, reused for every lookup,
        /// and released together in Dispose(true).
        /// </summary>
        private AddressEditForm m_AddressEditForm;
        private AddressSelectionForm m_AddressSelectForm;
        private Services.GeocodeService m_GeocodeService;

        #endregion  //  Private Members 
        #region  Constructors 

        [Description("Initializes a new instance of the BingGeoLocator class.")]
        public BingGeoLocator(IWebProxy proxyConfig)
            : base(proxyConfig)
        {

            // Initialize the member data.
            m_AddressEditForm = new AddressEditForm();
            m_AddressSelectForm = new AddressSelectionForm();
            m_GeocodeService = new Services.GeocodeService();
            // Every request the service makes goes through this proxy, so the proxy given to the
            // locator governs all geocoding traffic.
            m_GeocodeService.Proxy = proxyConfig;
        }

        #endregion  //  Constructors 
        #region  Private Methods 

        /// <summary>
        /// Converts service results into StreetAddress objects one to one and keeps their order, so
        /// index i in the returned array matches result i. It expects a non-null array; an empty
        /// one yields an empty array.
        /// </summary>
        private StreetAddress[] BuildAddressArray(Services.Serializable.Location[] results)
        {
            var rc = new StreetAddress[results.Length];
            for (int i = 0; i < rc.Length; i++)
            {
                var item = results[i];

                // A result without geocode points still becomes an entry, with latitude and
                // longitude of 0 and the service's confidence, so the array length always equals
                // the result count.
                if (item.GeocodePoints.Length != 0)
                {
                    // The first coordinate of the first geocode point becomes the latitude and the
                    // second becomes the longitude; Coordinates {40.0, -75.0} give Latitude 40.0
                    // and Longitude -75.0. Any further geocode points are ignored.
                    rc[i] = new StreetAddress(
                        item.Address.AddressLine,
                        item.Address.Locality,
                        item.Address.AdminDistrict,
                        item.Address.PostalCode,
                        item.Address.CountryRegion,
                        item.GeocodePoints[0].Coordinates[0],
                        item.GeocodePoints[0].Coordinates[1],
                        item.Confidence.ToString()
                    );
                }
                else
                {
                    rc[i] = new StreetAddress(
                        item.Address.AddressLine,
                        item.Address.Locality,
                        item.Address.AdminDistrict,
                        item.Address.PostalCode,
                        item.Address.CountryRegion,
                        0d,
                        0d,
                        item.Confidence.ToString()
                    );
                }
            }

            return rc;
        }

        #endregion  //  Private Methods 
        #region  Protected Methods 

        /// <summary>
        /// Releases the dialogs and the service only on explicit disposal. On the finalizer path
        /// they are left alone because they may already have been finalized.
        /// </summary>
        [Description("Cleans up any resources being used.")]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_AddressEditForm.Dispose();
                m_AddressSelectForm.Dispose();
                m_GeocodeService.Dispose();
            }
        }

        #endregion  // Protected Methods 
        #region  Private Methods 

        /// <summary>
        /// Runs the blocking geocode call off the UI thread while keeping the UI responsive. The
        /// delegate writes into the captured local rc, which is read only after EndInvoke has
        /// confirmed that the call finished.
        /// </summary>
        private Services.Serializable.Location[] FetchGeocodes(StreetAddress source, string credentials)
        {
            Services.Serializable.Location[] rc = null;

            var worker = new MethodInvoker(delegate ()
            {
                rc = m_GeocodeService.Geocode(
                    source.Street,
                    source.Locality,
                    source.AdminDistrict,
                    source.PostalCode,
                    source.Country,
                    credentials);
            });

            // BeginInvoke queues the delegate on a thread-pool thread and returns at once with an
            // IAsyncResult that the loop polls.
            var result = worker.BeginInvoke(null, null);
            // The loop checks every 100 ms and pumps messages, so the calling window keeps
            // painting and taking input while the request runs. The method still does not return
            // until the request ends; a lookup of about one second costs roughly ten passes.
            while (!result.IsCompleted)
            {
                System.Threading.Thread.Sleep(100);
                // DoEvents dispatches every pending message, so other event handlers of the
                // application can run while this method is still on the stack.
                Application.DoEvents();
            }
            // EndInvoke rethrows any exception raised inside Geocode, so service and network
            // errors reach the caller of LocateAddress instead of being lost on the worker thread.
            worker.EndInvoke(result);

            return rc;
        }

        #endregion  //  Private Methods 
        #region  Methods

        /// <summary>
        /// Chooses the result by the number of matches. More than one match always prompts the
        /// user. Exactly one match is accepted without a prompt only when its confidence text is
        /// exactly "High"; otherwise the user is prompted. No match clears the coordinates and
        /// confidence on the caller's address and returns that same object.
        /// </summary>
        [Description("Locates the specified address in Earth coordinates.")]
        public override StreetAddress LocateAddress(StreetAddress address, string credentials)
        {
            // The service call and the conversion both finish before any dialog is shown, so the
            // user is prompted only after the whole result set has arrived.
            var matches = FetchGeocodes(address, credentials);
            var addresses = BuildAddressArray(matches);

            StreetAddress rc = null;
            if (addresses.Length > 1)
            {
                rc = PromptSelectMatchingAddress(address, addresses);
            }
            else if (addresses.Length == 1)
            {
                // The comparison is ordinal and case-sensitive against the confidence text
                // produced in BuildAddressArray, so "high" or "Medium" both lead to the prompt.
                if (addresses[0].Confidence != "High")
                {
                    rc = PromptSelectMatchingAddress(address, addresses);
                }
                else
                {
                    rc = addresses[0];
                }
            }
            else
            {
                // With zero matches the input object itself is reset and returned, so a caller
                // holding the reference sees Latitude 0, Longitude 0 and an empty Confidence.
                address.Latitude = 0d;
                address.Longitude = 0d;
                address.Confidence = string.Empty;
                rc = address;
            }
            return rc;
        }
        /// <summary>
        /// Two-step prompt. The selection dialog lets the user pick one candidate, then the edit
        /// dialog shows that candidate next to the original. The return value depends on both
        /// outcomes, as the branches below show.
        /// </summary>
        [Description("Prompts the user to select an address from a list of possible matching addresses.")]
        protected StreetAddress PromptSelectMatchingAddress(StreetAddress address, StreetAddress[] addresses)
        {
            var result = m_AddressSelectForm.ShowDialog(address, addresses);
            // The chosen index is read before the dialog result is checked, so the selection form
            // must report a valid index into addresses even when the user does not confirm.
            var chosenAddress = addresses[m_AddressSelectForm.SelectedAddressIndex];

            // OK on the selection dialog leads to the edit dialog. Ignore keeps the original text
            // with the candidate's coordinates. Any other result returns the original address
            // unchanged.
            if (result == DialogResult.OK)
            {
                result = m_AddressEditForm.ShowDialog(address, chosenAddress);
                if (result == DialogResult.OK)
                {
                    // Confirming the edit dialog returns the service's candidate object, so its
                    // street, locality and other fields replace the user's.
                    return chosenAddress;
                }
                else
                {
                    // Declining the edit keeps the user's address text, copies only the
                    // candidate's coordinates into it, clears Confidence, and returns the original
                    // object.
                    address.Latitude = chosenAddress.Latitude;
                    address.Longitude = chosenAddress.Longitude;
                    address.Confidence = String.Empty;
                    return address;
                }
            }
            else if (result == DialogResult.Ignore)
            {
                // Ignore behaves like declining the edit: the coordinates are copied, Confidence
                // is cleared, and the original object is returned.
                address.Latitude = chosenAddress.Latitude;
                address.Longitude = chosenAddress.Longitude;
                address.Confidence = String.Empty;
                return address;
            }

            // Reached for Cancel or any other result; the original address comes back with its
            // existing coordinates untouched.
            return address;
        }

        #endregion  //  Methods 
    }

    #endregion  //  BingGeoLocator 

    #region  AppraisalMap 

    /// <summary>
    /// Map data with change notification. Handlers are kept in an EventHandlerList under a private
    /// key object rather than in a delegate field, and derived classes reach the same list through
    /// Events.
    /// </summary>
    [Description("A map geographical real-estate appraisal map.")]
    public class AppraisalMap : INotifyPropertyChanged
    {
        private string m_Caption;
        private EventHandlerList m_Events;
        private string m_FormIdentifier;
        private Bitmap m_PreviewImage;
        /// <summary>
        /// Serves both as the lookup key in m_Events and as the lock object, so subscription
        /// changes and handler reads are serialized per instance.
        /// </summary>
        private readonly object m_PropertyChangedEventKey;

        #region  Constructors 

        [Description("Initializes a new instance of the appraisal map class.")]
        public AppraisalMap()
        {
            m_Caption = String.Empty;
            m_Events = new EventHandlerList();
            m_FormIdentifier = String.Empty;
            // A 1x1 bitmap gives PreviewImage a disposable instance from the start, so the first
            // replacement through the setter has an existing image to dispose.
            m_PreviewImage = new Bitmap(1, 1);
            m_PropertyChangedEventKey = new object();
        }

        #endregion  //  Constructors 
        #region  Events 

        [Description("Occurs when a property value changes.")]
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // AddHandler combines the new delegate with any delegate already stored under the
                // key; adding the same handler twice makes it run twice.
                lock (m_PropertyChangedEventKey)
                {
                    m_Events.AddHandler(m_PropertyChangedEventKey, value);
                }
            }
            remove
            {
                lock (m_PropertyChangedEventKey)
                {
                    // RemoveHandler removes one occurrence; removing a handler that was never
                    // added has no effect.
                    m_Events.RemoveHandler(m_PropertyChangedEventKey, value);
                }
            }
        }

        #endregion  //  Events 
        #region  Methods 

        /// <summary>
        /// The handler is copied under the lock and invoked outside it. The lock is therefore never
        /// held while handler code runs, and subscription changes made during the call affect only
        /// later raises. With no subscribers the lookup yields null and nothing is raised.
        /// </summary>
        [Description("Raises the PropertyChanged event.")]
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = null;
            lock (m_PropertyChangedEventKey)
            {
                handler = (PropertyChangedEventHandler)m_Events[m_PropertyChangedEventKey];
            }
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion  //  Methods 
        #region  Properties 

        [Description("Caption for the map.")]
        public string Caption 
        {
            get
            {
                return this.m_Caption;
            }
            set
            {
                // The event is raised on every assignment, even when the new value equals the old
                // one; FormIdentifier behaves the same way.
                m_Caption = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Caption"));
            }
        }
        [Description("Event handler list.")]
        protected EventHandlerList Events
        {
            get { return this.m_Events; }
        }
        [Description("Identifies the appraisal form assigned to the map.")]
        public string FormIdentifier 
        {
            get
            {
                return this.m_FormIdentifier;
            }
            set
            {
                m_FormIdentifier = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FormIdentifier"));
            }
        }
        [Description("A preview image of the map.")]
        public Bitmap PreviewImage 
        {
            get
            {
                return this.m_PreviewImage;
            }
            set
            {
                // Replacing the image disposes the previous bitmap, so the map owns whatever image
                // it holds and callers must not keep using an image once it has been replaced.
                // Assigning the current instance again does nothing and raises no event.
                if (value != m_PreviewImage)
                {
                    m_PreviewImage.Dispose();
                    m_PreviewImage = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("PreviewImage"));
                }
            }
        }

        #endregion  //  Properties 
    }

    #endregion  //  AppraisalMap 
    #region  LocationMap 

    /// <summary>
    /// Adds an XML layout document to the map. The document is created empty together with the map
    /// and is exposed for editing in place.
    /// </summary>
    [Description("A geographical real-estate appraisal location map.")]
    public class LocationMap : AppraisalMap
    {
        private XmlDocument m_LayoutData;

        #region  Constructors 

        [Description("Initializes a new instance of the location map class.")]
        public LocationMap()
            : base()
        {
            m_LayoutData = new XmlDocument();
        }

        #endregion  //  Constructors 
        #region  Properties 

        /// <summary>
        /// The property has no setter and raises no PropertyChanged. Changes are made by editing
        /// the returned document, which stays the same instance for the map's lifetime.
        /// </summary>
        [Description("XML data describing the map layout.")]
        public XmlDocument LayoutData 
        {
            get
            {
                return this.m_LayoutData;
            }
        }

        #endregion  //  Properties 
    }

    #endregion  //  LocationMap 
    #region  Program 

    [Description("The main execution class for the application.")]
    public static class Program
    {
        #region  Main 

        /// <summary>
        /// Runs the application on a single-threaded apartment, which Windows Forms requires for
        /// its dialogs and COM-based controls.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Visual styles and the text-rendering mode must be set before any form is created,
            // which is why they come before the MainForm is constructed.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The map page address and the map key come from the command line.
            MainForm form = new MainForm(new TestSettingsProvider(), args[0], args[1], null);
            // The map is initialized before Application.Run starts the message loop. Main needs at
            // least two command-line arguments because it reads args[0] and args[1] directly.
            form.InitializeMap();
            Application.Run(form);
        }

        #endregion  //  Main 
    }

    #endregion  //  Program 
    #region  TestSettingsProvider 

    /// <summary>
    /// Settings held in memory only. Each nullable field stays null until its first read, when the
    /// getter stores a fixed default, and a setter overrides it. Nothing is written anywhere
    /// because Save does nothing.
    /// </summary>
    public class TestSettingsProvider : SettingsProvider
    {
        #region  Property Values 

        private bool? scrubAddressesValue;
        private bool? showGuidanceOnNonGeocodedLabelsValue;
        private bool? useCompForSalesCaptionsValue;
        private bool? showPriceOnLabelsValue;
        private bool? showApnOnLabelsValue;
        private bool? showProximityOnLabelsValue;
        private bool? showThumbnailOnLabelsValue;
        private bool? useArrowLabelsValue;
        private int? labelScaleValue;
        private bool? transferProximitiesValue;
        private int? lastWindowWidthValue;
        private int? lastWindowHeightValue;
        private int? lastWindowXValue;
        private int? lastWindowYValue;
        private Color? subjectLabelBorderColorValue;
        private Color? subjectLabelTextColorValue;
        private Color? subjectLabelBackColorValue;
        private Color? comparableLabelBorderColorValue;
        private Color? comparableLabelTextColorValue;
        private Color? comparableLabelBackColorValue;
        private Color? listingLabelBorderColorValue;
        private Color? listingLabelTextColorValue;
        private Color? listingLabelBackColorValue;
        private Color? rentalLabelBorderColorValue;
        private Color? rentalLabelTextColorValue;
        private Color? rentalLabelBackColorValue;
        private Color? markupBorderColorValue;
        private Color? markupBackColorValue;
        private double? markupBorderSizeValue;
        private double? markupOpacityValue;

        #endregion  //  Property Values 
        #region  Properties 

        public IWebProxy Proxy
        {
            get
            {
                return null;
            }
        }

        public string GeocodeServiceUrl 
        { 
            get
            {
                return "http://dev.virtualearth.net/webservices/v1/geocodeservice/GeocodeService.svc";
            }
        }
        /// <summary>
        /// Lazy default shared by all the settings below. The first read of an unset value stores
        /// its default, later reads return the stored value, and a set made before any read means
        /// the default is never used. For example, reading LabelScale before setting it returns 2
        /// and keeps 2.
        /// </summary>
        public bool ScrubAddresses 
        {
            get
            {
                if (!scrubAddressesValue.HasValue)
                {
                    scrubAddressesValue = true;
                }
                return this.scrubAddressesValue.Value;
            }
            set
            {
                scrubAddressesValue = value;
            }
        }
        public bool ShowGuidanceForNonGeocodedLabels 
        { 
            get
            {
                if (!showGuidanceOnNonGeocodedLabelsValue.HasValue)
                {
                    showGuidanceOnNonGeocodedLabelsValue = true;
                }
                return this.showGuidanceOnNonGeocodedLabelsValue.Value;
            }
            set
            {
                showGuidanceOnNonGeocodedLabelsValue = value;
            }
        }
        public bool UseCompForSalesCaptions 
        { 
            get
            {
                if (!useCompForSalesCaptionsValue.HasValue)
                {
                    useCompForSalesCaptionsValue = true;
                }
                return this.useCompForSalesCaptionsValue.Value;
            }
            set
            {
                useCompForSalesCaptionsValue = value;
            }
        }
        public bool ShowPriceOnLabels 
        { 
            get
            {
                if (!showPriceOnLabelsValue.HasValue)
                {
                    showPriceOnLabelsValue = true;
                }
                return this.showPriceOnLabelsValue.Value;
            }
            set
            {
                showPriceOnLabelsValue = value;
            }
        }
        public bool ShowApnOnLabels 
        { 
            get
            {
                if (!showApnOnLabelsValue.HasValue)
                {
                    showApnOnLabelsValue = true;
                }
                return this.showApnOnLabelsValue.Value;
            }
            set
            {
                showApnOnLabelsValue = value;
            }
        }
        public bool ShowProximityOnLabels 
        { 
            get
            {
                if (!showProximityOnLabelsValue.HasValue)
                {
                    showProximityOnLabelsValue = true;
                }
                return this.showProximityOnLabelsValue.Value;
            }
            set
            {
                showProximityOnLabelsValue = value;
            }
        }
        public bool ShowThumbnailOnLabels 
        { 
            get
            {
                if (!showThumbnailOnLabelsValue.HasValue)
                {
                    showThumbnailOnLabelsValue = true;
                }
                return this.showThumbnailOnLabelsValue.Value;
            }
            set
            {
                showThumbnailOnLabelsValue = value;
            }
        }
        public bool UseArrowLabels 
        { 
            get
            {
                if (!useArrowLabelsValue.HasValue)
                {
                    useArrowLabelsValue = false;
                }
                return this.useArrowLabelsValue.Value;
            }
            set
            {
                useArrowLabelsValue = value;
            }
        }
        public int LabelScale 
        { 
            get
            {
                if (!labelScaleValue.HasValue)
                {
                    labelScaleValue = 2;
                }
                return this.labelScaleValue.Value;
            }
            set
            {
                labelScaleValue = value;
            }
        }
        public bool TransferProximities 
        { 
            get
            {
                if (!transferProximitiesValue.HasValue)
                {
                    transferProximitiesValue = true;
                }
                return this.transferProximitiesValue.Value;
            }
            set
            {
                transferProximitiesValue = value;
            }
        }
        /// <summary>
        /// Width, height, X and Y of the last window all default to 0 when they have never been
        /// set.
        /// </summary>
        public int LastWindowWidth 
        {
            get
            {
                if (!lastWindowWidthValue.HasValue)
                {
                    lastWindowWidthValue = 0;
                }
                return this.lastWindowWidthValue.Value;
            }
            set
            {
                lastWindowWidthValue = value;
            }
        }
        public int LastWindowHeight 
        { 
            get
            {
                if (!lastWindowHeightValue.HasValue)
                {
                    lastWindowHeightValue = 0;
                }
                return this.lastWindowHeightValue.Value;
            }
            set
            {
                lastWindowHeightValue = value;
            }
        }
        public int LastWindowX 
        { 
            get
            {
                if (!lastWindowXValue.HasValue)
                {
                    lastWindowXValue = 0;
                }
                return this.lastWindowXValue.Value;
            }
            set
            {
                lastWindowXValue = value;
            }
        }
        public int LastWindowY 
        { 
            get
            {
                if (!lastWindowYValue.HasValue)
                {
                    lastWindowYValue = 0;
                }
                return this.lastWindowYValue.Value;
            }
            set
            {
                lastWindowYValue = value;
            }
        }
        /// <summary>
        /// Each label kind has its own border, text and back colors. Borders default to red for
        /// subject, green for comparable, blue for listing and purple for rental, with black text
        /// and white backs for every kind.
        /// </summary>
        public Color SubjectLabelBorderColor 
        {
            get
            {
                if (!subjectLabelBorderColorValue.HasValue)
                {
                    subjectLabelBorderColorValue = Color.Red;
                }
                return this.subjectLabelBorderColorValue.Value;
            }
            set
            {
                subjectLabelBorderColorValue = value;
            }
        }
        public Color SubjectLabelTextColor 
        {
            get
            {
                if (!subjectLabelTextColorValue.HasValue)
                {
                    subjectLabelTextColorValue = Color.Black;
                }
                return this.subjectLabelTextColorValue.Value;
            }
            set
            {
                subjectLabelTextColorValue = value;
            }
        }
        public Color SubjectLabelBackColor 
        {
            get
            {
                if (!subjectLabelBackColorValue.HasValue)
                {
                    subjectLabelBackColorValue = Color.White;
                }
                return this.subjectLabelBackColorValue.Value;
            }
            set
            {
                subjectLabelBackColorValue = value;
            }
        }
        public Color ComparableLabelBorderColor 
        {
            get
            {
                if (!comparableLabelBorderColorValue.HasValue)
                {
                    comparableLabelBorderColorValue = Color.Green;
                }
                return this.comparableLabelBorderColorValue.Value;
            }
            set
            {
                comparableLabelBorderColorValue = value;
            }
        }
        public Color ComparableLabelTextColor 
        {
            get
            {
                if (!comparableLabelTextColorValue.HasValue)
                {
                    comparableLabelTextColorValue = Color.Black;
                }
                return this.comparableLabelTextColorValue.Value;
            }
            set
            {
                comparableLabelTextColorValue = value;
            }
        }
        public Color ComparableLabelBackColor 
        {
            get
            {
                if (!comparableLabelBackColorValue.HasValue)
                {
                    comparableLabelBackColorValue = Color.White;
                }
                return this.comparableLabelBackColorValue.Value;
            }
            set
            {
                comparableLabelBackColorValue = value;
            }
        }
        public Color ListingLabelBorderColor 
        {
            get
            {
                if (!listingLabelBorderColorValue.HasValue)
                {
                    listingLabelBorderColorValue = Color.Blue;
                }
                return this.listingLabelBorderColorValue.Value;
            }
            set
            {
                listingLabelBorderColorValue = value;
            }
        }
        public Color ListingLabelTextColor 
        {
            get
            {
                if (!listingLabelTextColorValue.HasValue)
                {
                    listingLabelTextColorValue = Color.Black;
                }
                return this.listingLabelTextColorValue.Value;
            }
            set
            {
                listingLabelTextColorValue = value;
            }
        }
        public Color ListingLabelBackColor 
        {
            get
            {
                if (!listingLabelBackColorValue.HasValue)
                {
                    listingLabelBackColorValue = Color.White;
                }
                return this.listingLabelBackColorValue.Value;
            }
            set
            {
                listingLabelBackColorValue = value;
            }
        }
        public Color RentalLabelBorderColor 
        {
            get
            {
                if (!rentalLabelBorderColorValue.HasValue)
                {
                    rentalLabelBorderColorValue = Color.Purple;
                }
                return this.rentalLabelBorderColorValue.Value;
            }
            set
            {
                rentalLabelBorderColorValue = value;
            }
        }
        public Color RentalLabelTextColor 
        {
            get
            {
                if (!rentalLabelTextColorValue.HasValue)
                {
                    rentalLabelTextColorValue = Color.Black;
                }
                return this.rentalLabelTextColorValue.Value;
            }
            set
            {
                rentalLabelTextColorValue = value;
            }
        }
        public Color RentalLabelBackColor 
        {
            get
            {
                if (!rentalLabelBackColorValue.HasValue)
                {
                    rentalLabelBackColorValue = Color.White;
                }
                return this.rentalLabelBackColorValue.Value;
            }
            set
            {
                rentalLabelBackColorValue = value;
            }
        }
        public Color MarkupBorderColor 
        {
            get
            {
                if (!markupBorderColorValue.HasValue)
                {
                    markupBorderColorValue = Color.Black;
                }
                return this.markupBorderColorValue.Value;
            }
            set
            {
                markupBorderColorValue = value;
            }
        }
        public Color MarkupBackColor 
        {
            get
            {
                if (!markupBackColorValue.HasValue)
                {
                    markupBackColorValue = Color.Yellow;
                }
                return this.markupBackColorValue.Value;
            }
            set
            {
                markupBackColorValue = value;
            }
        }
        public double MarkupBorderSize 
        {
            get
            {
                if (!markupBorderSizeValue.HasValue)
                {
                    markupBorderSizeValue = 1.0;
                }
                return this.markupBorderSizeValue.Value;
            }
            set
            {
                markupBorderSizeValue = value;
            }
        }
        /// <summary>
        /// Markup defaults to a border size of 1.0 and an opacity of 0.25. The setters apply no
        /// range checks, so any double can be stored.
        /// </summary>
        public double MarkupOpacity 
        {
            get
            {
                if (!markupOpacityValue.HasValue)
                {
                    markupOpacityValue = 0.25;
                }
                return this.markupOpacityValue.Value;
            }
            set
            {
                markupOpacityValue = value;
            }
        }
        public string ApplicationName 
        {
            get
            {
                return "Location Maps Test";
            }
        }

        #endregion  // Properties 
        #region  Methods 

        /// <summary>
        /// Save is empty, so values set here last only as long as this instance.
        /// </summary>
        public void Save() { }

        #endregion  //  Methods
    }

    #endregion  //  TestSettingsProvider 
}

namespace Service.Mapping.Forms.Services
{ 
    #region  GenericJsonSerializer 

    /// <summary>
    /// Converts between T and JSON text with DataContractJsonSerializer. T must be serializable by
    /// that serializer, and a new serializer is built for every call.
    /// </summary>
    public static class GenericJsonSerializer<T>
    {
        public static string SerializeJson(T arg)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream ms = new MemoryStream())
            {
                serializer.WriteObject(ms, arg);
                // ToArray copies the written bytes out before the stream is disposed. They are
                // decoded as UTF-8, the encoding the JSON serializer writes by default.
                byte[] json = ms.ToArray();
                return Encoding.UTF8.GetString(json);
            }
        }
        public static T DeserializeJson(string jsonText)
        {
            // The text is encoded back to UTF-8 so the bytes match what SerializeJson produced;
            // the stream is disposed after ReadObject finishes.
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonText)))
            {
                return DeserializeJson(ms);
            }
        }
        /// <summary>
        /// Reads from the caller's stream at its current position and leaves disposing the stream
        /// to the caller.
        /// </summary>
        public static T DeserializeJson(Stream jsonStream)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            return (T)serializer.ReadObject(jsonStream);
        }
    }

    #endregion  //  GenericJsonSerializer 
}

namespace Service.Mapping.Forms.Services
{ 
    #region  GeocodeService 

    /// <summary>
    /// Geocoding client. It builds a query URL from address parts and a key, fetches a Response
    /// through RestServiceHelper, and returns the locations from the first resource set.
    /// </summary>
    public class GeocodeService : IDisposable
    {
        #region  Member Data 

        /// <summary>
        /// Created once and reused for every Geocode call; it carries the proxy and is disposed
        /// together with this service.
        /// </summary>
        readonly RestServiceHelper<Serializable.Response, object> restHelper;
        /// <summary>
        /// Set by the first Dispose call so that later calls do nothing.
        /// </summary>
        bool disposed;

        #endregion  //  Member Data 
        #region  Constructors 

        public GeocodeService()
        {
            this.restHelper = new RestServiceHelper<Serializable.Response, object>();
        }

        #endregion  //  Constructors 
        #region  Methods 

        public Serializable.Location[] Geocode(string addressLine, string locality, string adminDistrict, string postalCode, string countryRegion, string credentials)
        {
            // Each part is escaped with Uri.EscapeDataString so spaces and reserved characters
            // cannot break the query; "Main St & 1st" becomes "Main%20St%20%26%201st".
            // EscapeDataString throws ArgumentNullException for null, so every part must be at
            // least an empty string, which the default StreetAddress constructor supplies.
            addressLine = Uri.EscapeDataString(addressLine);
            locality = Uri.EscapeDataString(locality);
            adminDistrict = Uri.EscapeDataString(adminDistrict);
            postalCode = Uri.EscapeDataString(postalCode);
            countryRegion = Uri.EscapeDataString(countryRegion);
            credentials = Uri.EscapeDataString(credentials);
            // The base URL is read from the SERVICE_MAPPING_GEOCODE_URL environment variable on
            // every call, falling back to the built-in default when the variable is unset. The
            // query string is appended directly, so an override must end where "?addressLine=" can
            // follow.
            string requestUrl = string.Format(
                "{0}?addressLine={1}&locality={2}&adminDistrict={3}&postalCode={4}&countryRegion={5}&key={6}",
                Environment.GetEnvironmentVariable("SERVICE_MAPPING_GEOCODE_URL") ?? "https://dev.virtualearth.net/REST/v1/Locations/",
                addressLine,
                locality,
                adminDistrict,
                postalCode,
                countryRegion,
                credentials);

            Serializable.Response response = restHelper.Get(requestUrl);
            // Only the first resource set is used, and every resource in it is cast to Location,
            // so a resource of any other type throws InvalidCastException. An empty ResourceSets
            // array throws IndexOutOfRangeException. An empty resource list yields an empty array,
            // which LocateAddress treats as no match.
            return Array.ConvertAll<Serializable.Resource, Serializable.Location>(response.ResourceSets[0].Resources,
                delegate (Serializable.Resource item) { return (Serializable.Location)item; });
        }

        #endregion  //  Methods 
        #region  Properties 

        /// <summary>
        /// Passes straight through to the helper, so setting it affects all later requests.
        /// </summary>
        public IWebProxy Proxy
        {
            get { return restHelper.Proxy; }
            set { restHelper.Proxy = value; }
        }

        #endregion  // Properties 
        #region  Dispose 

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The disposed flag makes repeated calls harmless, and the helper is released only on
        /// explicit disposal, not on the finalizer path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
                if (disposing)
                {
                    restHelper.Dispose();
                }
            }
        }

        #endregion  //  Dispose 
    }

    #endregion  //  GeocodeService 
}

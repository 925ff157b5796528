// STAND-IN: the report program's data types and geocode store, as Service.Mapping.Branevik uses them.
using System;
using System.Globalization;
using System.Xml.Linq;
using Branevik.Lib.Tra.TraOleNet;

namespace Branevik.Lib.Tra
{
    public enum TraComparableType
    {
        NA,
        RES_GENERAL,
        RES_MULTFAM,
        RES_CONDO,
        RES_PUBHOUS,
        RES_ASSISTED_CARE,
        RES_HOMELESS,
        RES_MOBILEPARK,
        COM_FIRSTLAST,
        COM_ROUTES_BETWEEN,
        COM_FIRST_RNG,
        COM_LAST_RNG,
        COM_MIDDLE_RNG,
        RES_STPO_GENERAL,
        RES_STPO_MULTFAM,
        RES_STPO_CONDO,
        RES_STPO_PUBHOUS,
        RES_STPO_ASSISTED_CARE,
        SubjectPropertyType,
        RentalMainType,
        RESubjectType,
        LitigationSubjectType,
        ReferenceType,
        RefCompType,
        RefFoundType,
        RefListingType,
        ListingType,
    }

    public enum TraCompGridItem
    {
        StreetAddress,
        StreetAddress2,
        City,
        ZipCode,
        SalesPrice,
        SaleListPrice,
        FirstMonRent,
        Proximity,
    }

    /// <summary>
    /// A map addendum of the report: its form, its image and its title.
    /// </summary>
    public class TraMapAddendumData
    {
        public TraMapAddendumData(string formId, string imageId, string defaultTitle, string title, bool isSelected)
        {
            FormId = formId;
            ImageId = imageId;
            DefaultTitle = defaultTitle;
            Title = title;
            IsSelected = isSelected;
        }

        public string FormId { get; private set; }
        public string ImageId { get; private set; }
        public string DefaultTitle { get; private set; }
        public string Title { get; set; }
        public bool IsSelected { get; private set; }
        public string Name { get { return DefaultTitle; } }
    }

    public class AddressGeocode
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// The geocodes kept in the report, by street.
    /// </summary>
    public class TraGeocodeManager
    {
        private readonly TraToolkit traTool;

        public TraGeocodeManager(TraToolkit traTool)
        {
            this.traTool = traTool;
        }

        public AddressGeocode Get(string street)
        {
            XElement geocode = traTool.Geocode(street, false);
            if (geocode == null)
                return null;
            return new AddressGeocode
            {
                Latitude = double.Parse((string)geocode.Attribute("latitude"), CultureInfo.InvariantCulture),
                Longitude = double.Parse((string)geocode.Attribute("longitude"), CultureInfo.InvariantCulture),
            };
        }

        public void Update(string street, double longitude, double latitude)
        {
            XElement geocode = traTool.Geocode(street, true);
            geocode.SetAttributeValue("latitude", latitude.ToString("R", CultureInfo.InvariantCulture));
            geocode.SetAttributeValue("longitude", longitude.ToString("R", CultureInfo.InvariantCulture));
        }

        public void Save()
        {
            traTool.SaveReport();
        }
    }
}

using System.Runtime.Serialization;

namespace Service.Mapping.Forms.Services.Serializable
{
    #region  Locations response 

    /// <summary>
    /// The data contracts of the Locations answer of the Bing Maps REST services, with the members
    /// the geocoder reads.
    /// </summary>
    [DataContract]
    public class Response
    {
        [DataMember(Name = "resourceSets")]
        public ResourceSet[] ResourceSets { get; set; }
    }

    [DataContract]
    public class ResourceSet
    {
        [DataMember(Name = "resources")]
        public Resource[] Resources { get; set; }
    }

    /// <summary>
    /// The answer names the subtype of each resource in its "__type" member.
    /// </summary>
    [DataContract(Namespace = "http://schemas.microsoft.com/search/local/ws/rest/v1")]
    [KnownType(typeof(Location))]
    public class Resource
    {
    }

    [DataContract(Namespace = "http://schemas.microsoft.com/search/local/ws/rest/v1")]
    public class Location : Resource
    {
        [DataMember(Name = "address")]
        public Address Address { get; set; }
        [DataMember(Name = "confidence")]
        public string Confidence { get; set; }
        [DataMember(Name = "geocodePoints")]
        public Point[] GeocodePoints { get; set; }
    }

    [DataContract(Namespace = "http://schemas.microsoft.com/search/local/ws/rest/v1")]
    public class Address
    {
        [DataMember(Name = "addressLine")]
        public string AddressLine { get; set; }
        [DataMember(Name = "locality")]
        public string Locality { get; set; }
        [DataMember(Name = "adminDistrict")]
        public string AdminDistrict { get; set; }
        [DataMember(Name = "postalCode")]
        public string PostalCode { get; set; }
        [DataMember(Name = "countryRegion")]
        public string CountryRegion { get; set; }
    }

    /// <summary>
    /// Coordinates hold the latitude first and the longitude second.
    /// </summary>
    [DataContract(Namespace = "http://schemas.microsoft.com/search/local/ws/rest/v1")]
    public class Point
    {
        [DataMember(Name = "coordinates")]
        public double[] Coordinates { get; set; }
    }

    #endregion  //  Locations response 
}

using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENRERO.Models.WebServiceResults
{
    /// <summary>
    /// Answer of the address details: the place's name, position and address parts. Each address
    /// part has the kinds it is (street_number, route, locality, postal_code, country).
    /// </summary>
    public class PlaceDetail
    {
        [JsonProperty("result")]
        public PlaceDetailResult Result { get; set; }
    }

    public class PlaceDetailResult
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("geometry")]
        public PlaceGeometry Geometry { get; set; }

        [JsonProperty("address_components")]
        public List<PlaceAddressComponent> AddressComponents { get; set; }
    }

    public class PlaceGeometry
    {
        [JsonProperty("location")]
        public PlaceCoordinates Location { get; set; }
    }

    public class PlaceCoordinates
    {
        [JsonProperty("lat")]
        public double Lat { get; set; }

        [JsonProperty("lng")]
        public double Lng { get; set; }
    }

    public class PlaceAddressComponent
    {
        [JsonProperty("long_name")]
        public string LongName { get; set; }

        [JsonProperty("types")]
        public List<string> Types { get; set; }
    }
}

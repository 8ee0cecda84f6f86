using System;
using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// A contact as the server sends it. The JSON names are the field names the OData filters of
    /// ContactStore use. Tags holds tag ids joined by commas ("id1,id2,").
    /// </summary>
    public class Contact : BaseDataObject
    {
        #region Attributes
        [JsonProperty("firstname")]
        public string Firstname { get; set; }

        [JsonProperty("lastname")]
        public string Lastname { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("zipCode")]
        public string ZipCode { get; set; }

        [JsonProperty("latitude")]
        public double? Latitude { get; set; }

        [JsonProperty("longitude")]
        public double? Longitude { get; set; }

        [JsonProperty("companyId")]
        public string CompanyId { get; set; }

        [JsonProperty("companyName")]
        public string CompanyName { get; set; }

        [JsonProperty("companyZipCode")]
        public string CompanyZipCode { get; set; }

        [JsonProperty("companyLatitude")]
        public double? CompanyLatitude { get; set; }

        [JsonProperty("companyLongitude")]
        public double? CompanyLongitude { get; set; }

        /// <summary>
        /// lead, prospect, client or autres (ContactQualification)
        /// </summary>
        [JsonProperty("qualification")]
        public string Qualification { get; set; }

        [JsonProperty("allowCheckin")]
        public bool AllowCheckin { get; set; }

        [JsonProperty("lastCheckinAt")]
        public DateTime? LastCheckinAt { get; set; }

        /// <summary>
        /// 0 to 5
        /// </summary>
        [JsonProperty("weight")]
        public int Weight { get; set; }

        [JsonProperty("tags")]
        public string Tags { get; set; }

        [JsonProperty("collectSourceId")]
        public string CollectSourceId { get; set; }

        [JsonProperty("salesTeamId")]
        public string SalesTeamId { get; set; }

        /// <summary>
        /// The user who follows the contact
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }
        #endregion

        [JsonIgnore]
        public string Name => $"{Firstname} {Lastname}".Trim();
    }
}

/*
 * Holds a synced company row whose name, address, contact and registry fields map to server JSON
 * names through the JsonProperty attributes. Address is computed from three of them and is not
 * serialized.
 */
using System.Linq;
using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// A company. The registry fields (Siret to Effectif) are kept as text, as the open-data
    /// search gives them.
    /// </summary>
    public class Company : BaseDataObject
    {
        #region Attributes
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Street1, ZipCode and City make up Address, with blank parts skipped: a blank Street1
        /// with ZipCode "75001" and City "Paris" gives "75001 Paris".
        /// </summary>
        [JsonProperty("street1")]
        public string Street1 { get; set; }

        /// <summary>
        /// Stored as text, so leading zeros are kept.
        /// </summary>
        [JsonProperty("zipCode")]
        public string ZipCode { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("web")]
        public string Web { get; set; }

        /// <summary>
        /// As text, leading zeros survive and no numeric range applies.
        /// </summary>
        [JsonProperty("siret")]
        public string Siret { get; set; }

        [JsonProperty("statutJuridique")]
        public string StatutJuridique { get; set; }

        [JsonProperty("ape")]
        public string Ape { get; set; }

        [JsonProperty("apeLibelle")]
        public string ApeLibelle { get; set; }

        [JsonProperty("apeSousClasse")]
        public string ApeSousClasse { get; set; }

        [JsonProperty("effectif")]
        public string Effectif { get; set; }
        #endregion

        /// <summary>
        /// Street, then postal code and city, skipping the empty parts.
        /// </summary>
        [JsonIgnore]
        public string Address => string.Join(" ", new[] { Street1, ZipCode, City }.Where(x => !string.IsNullOrWhiteSpace(x)));
    }
}

using Newtonsoft.Json;
namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// One selectable value of a custom field source, linked by ContactCustomFieldSourceId.
    /// DisplayOrder is an int here where sibling records use long; a missing key deserializes to 0,
    /// so unordered entries all tie.
    /// </summary>
    public class ContactCustomFieldSourceEntry : BaseDataObject
    {
        #region Attributes

        /// <summary>
        /// Contact Custom Field Source Id
        /// </summary>
        [JsonProperty("contactCustomFieldSourceId")]
        public string ContactCustomFieldSourceId { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }

        /// <summary>
        /// Display order of the value
        /// </summary>
        [JsonProperty("displayOrder")]
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Id of the source 
        /// </summary>
        [JsonProperty("externalId")]
        public string ExternalId { get; set; }

        /// <summary>
        /// Name of the source (name of the custom field source if it exists)
        /// </summary>
        [JsonProperty("contactCustomFieldSourceInternalName")]
        public string ContactCustomFieldSourceInternalName { get; set; }

        #endregion
    }
}

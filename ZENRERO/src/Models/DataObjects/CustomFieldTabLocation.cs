using ZENRERO.Models.DataObjects;
using Newtonsoft.Json;
namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// A tab for custom fields, ordered by DisplayOrder and grouped by Category, a plain string
    /// matched exactly by value.
    /// </summary>
    public class CustomFieldTabLocation : BaseDataObject
    {
        #region Attributes

        /// <summary>
        /// Display name
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Display order of the value
        /// </summary>
        [JsonProperty("displayOrder")]
        public long DisplayOrder { get; set; }

        /// <summary>
        /// Category 
        /// </summary>
        [JsonProperty("category")]
        public string Category { get; set; }

        #endregion
    }
}

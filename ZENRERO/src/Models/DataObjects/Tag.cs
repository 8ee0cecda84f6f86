using System.Linq;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// Represents an tag object to and from Azure.
    /// </summary>
    public class Tag : BaseDataObject
    {
        #region JSON data properties

        /// <summary>
        /// The name of the tag.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Used for sorting list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("displayOrder")]
        public long DisplayOrder { get; set; }

        #endregion
    }
}

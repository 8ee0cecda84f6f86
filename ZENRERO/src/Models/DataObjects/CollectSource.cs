/*
 * Extends BaseDataObject with a name and a 64-bit display order, mapped through Newtonsoft.Json to
 * the name and displayOrder JSON keys.
 */
using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    public class CollectSource : BaseDataObject
    {
        #region Attributes
        /// <summary>
        /// collect name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Display order
        /// </summary>
        [JsonProperty("displayOrder")]
        public long DisplayOrder { get; set; }


        #endregion
    }
}

/*
 * Extends BaseDataObject with a name and a contact qualification, both strings mapped by
 * Newtonsoft.Json to the name and contactQualification keys.
 */
using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    public class CheckinType : BaseDataObject
    {
        #region Attributes
        /// <summary>
        /// CheckinType name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Contact qualification
        /// </summary>
        [JsonProperty("contactQualification")]
        public string ContactQualification { get; set; }

        #endregion
    }
}

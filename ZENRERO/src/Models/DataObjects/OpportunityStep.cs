/*
 * Carries an opportunity step's name and display order as JSON-mapped properties on top of the
 * shared base data object.
 */
using System.Linq;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// Represents an OpportunityStep object to-and-from Azure
    /// </summary>
    public class OpportunityStep : BaseDataObject
    {
        #region JSON data properties

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Stays 0 when never set or when incoming JSON lacks displayOrder.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("displayOrder")]
        public int DisplayOrder { get; set; } = 0;

        #endregion
    }
}

using System.Linq;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// Represents an SalesTeam object to-and-from Azure
    /// </summary>
    public class SalesTeam : BaseDataObject
    {
        #region JSON data properties

        // A user-friendly name
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        #endregion
    }
}

using System.Linq;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// Relates a user to a sales team and provides pass-through data from the user and the sales team tables
    /// </summary>
    public class UserSalesTeam : BaseDataObject
    {
        #region JSON data properties

        // The user's id
        [Newtonsoft.Json.JsonProperty("userId")]
        public string UserId { get; set; }
        // The sales team's id
        [Newtonsoft.Json.JsonProperty("salesTeamId")]
        public string SalesTeamId { get; set; }
        // Pass-through field from the user object
        [Newtonsoft.Json.JsonProperty("userFirstname")]
        public string UserFirstname { get; set; }
        // Pass-through field from the user object
        [Newtonsoft.Json.JsonProperty("userLastname")]
        public string UserLastname { get; set; }
        // Pass-through field from the sales team object
        [Newtonsoft.Json.JsonProperty("salesTeamName")]
        public string SalesTeamName { get; set; }

        #endregion
    }
}

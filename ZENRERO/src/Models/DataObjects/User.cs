using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// A user of the account (the owner of contacts, notes and opportunities).
    /// </summary>
    public class User : BaseDataObject
    {
        #region Attributes
        [JsonProperty("firstname")]
        public string Firstname { get; set; }

        [JsonProperty("lastname")]
        public string Lastname { get; set; }
        #endregion

        [JsonIgnore]
        public string Name => $"{Firstname} {Lastname}".Trim();
    }
}

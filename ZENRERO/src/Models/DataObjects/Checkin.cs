using System;
using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// A check-in of a user at a contact, of one CheckinType.
    /// </summary>
    public class Checkin : BaseDataObject
    {
        #region Attributes
        [JsonProperty("checkinTypeId")]
        public string CheckinTypeId { get; set; }

        [JsonProperty("contactId")]
        public string ContactId { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("doneAt")]
        public DateTime? DoneAt { get; set; }
        #endregion
    }
}

using System;
using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// A note of a contact's activity stream. Kind is "note", "checkin" or "opportunity";
    /// ReferenceId then points at the check-in or opportunity. A note with a ReminderAt is a
    /// reminder, active while DoneAt is null.
    /// </summary>
    public class Note : BaseDataObject
    {
        #region Attributes
        [JsonProperty("kind")]
        public string Kind { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        /// <summary>
        /// May hold HTML
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("contentHasRgpdData")]
        public bool ContentHasRgpdData { get; set; }

        [JsonProperty("contactId")]
        public string ContactId { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("userFirstname")]
        public string UserFirstname { get; set; }

        [JsonProperty("userLastname")]
        public string UserLastname { get; set; }

        [JsonProperty("referenceId")]
        public string ReferenceId { get; set; }

        [JsonProperty("extra1")]
        public string Extra1 { get; set; }

        [JsonProperty("extra2")]
        public string Extra2 { get; set; }

        [JsonProperty("reminderAt")]
        public DateTime? ReminderAt { get; set; }

        [JsonProperty("doneAt")]
        public DateTime? DoneAt { get; set; }

        [JsonProperty("activityStreamDate")]
        public DateTime? ActivityStreamDate { get; set; }

        [JsonProperty("databaseInsertAt")]
        public DateTime? DatabaseInsertAt { get; set; }
        #endregion

        [JsonIgnore]
        public string UserName => $"{UserFirstname} {UserLastname}".Trim();
    }
}

/*
 * A sales opportunity row as the server sends it, mapped by Newtonsoft through the JsonProperty
 * names. The contact detail screen lists those whose DoneAt is null. Ending one there sets State
 * and DoneAt, then writes a history note built from Subject, Amount, Content and
 * ContentHasRgpdData.
 */
using System;
using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// A sales opportunity of a contact. State is "inProgress", "won" or "lost"; the contact's
    /// and the user's names are copied onto it.
    /// </summary>
    public class Opportunity : BaseDataObject
    {
        #region Attributes
        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("contentHasRgpdData")]
        public bool ContentHasRgpdData { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        /// <summary>
        /// Null when no amount is set, and the ending note then leaves the amount out; an amount of
        /// 1200 won gives "1200 € Gagnée" in it.
        /// </summary>
        [JsonProperty("amount")]
        public long? Amount { get; set; }

        [JsonProperty("opportunityStepId")]
        public string OpportunityStepId { get; set; }

        [JsonProperty("opportunityStepName")]
        public string OpportunityStepName { get; set; }

        [JsonProperty("contactId")]
        public string ContactId { get; set; }

        [JsonProperty("contactFirstname")]
        public string ContactFirstname { get; set; }

        [JsonProperty("contactLastname")]
        public string ContactLastname { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("userFirstname")]
        public string UserFirstname { get; set; }

        [JsonProperty("userLastname")]
        public string UserLastname { get; set; }

        [JsonProperty("reminderAt")]
        public DateTime? ReminderAt { get; set; }

        /// <summary>
        /// Null while the opportunity is open; ending it as won or lost stamps the local time here.
        /// </summary>
        [JsonProperty("doneAt")]
        public DateTime? DoneAt { get; set; }

        [JsonProperty("databaseInsertAt")]
        public DateTime? DatabaseInsertAt { get; set; }
        #endregion

        /// <summary>
        /// Trimmed so a missing first or last name leaves no stray space, only the other name.
        /// </summary>
        [JsonIgnore]
        public string ContactName => $"{ContactFirstname} {ContactLastname}".Trim();

        [JsonIgnore]
        public string UserName => $"{UserFirstname} {UserLastname}".Trim();
    }
}

using System;
using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// One e-mail in a contact sequence, tied to it by ContactSequenceId and ordered by
    /// ContactSequenceStepDisplayOrder. WillBeSentAt and SentAt are nullable, so a missing key
    /// leaves null rather than DateTime.MinValue. SendingStatus is a free string compared
    /// case-sensitively, so only the exact listed values match.
    /// </summary>
    public class ContactSequenceStep : BaseDataObject
    {
        #region Attributes

        /// <summary>
        /// Id of ContactSequence
        /// </summary>
        [JsonProperty("contactSequenceId")]
        public string ContactSequenceId { get; set; }

        /// <summary>
        /// Order of sending the steb
        /// </summary>
        [JsonProperty("contactSequenceStepDisplayOrder")]
        public long ContactSequenceStepDisplayOrder { get; set; }

        /// <summary>
        /// Scheduled date
        /// </summary>
        [JsonProperty("willBeSentAt")]
        public DateTime? WillBeSentAt { get; set; }

        /// <summary>
        /// Sending date
        /// </summary>
        [JsonProperty("sentAt")]
        public DateTime? SentAt { get; set; }

        /// <summary>
        /// Status of sending
        /// "pending", "sent", "success", "error"
        /// </summary>
        [JsonProperty("sendingStatus")]
        public string SendingStatus { get; set; }

        /// <summary>
        /// Error message that the server returns.
        /// </summary>
        [JsonProperty("sendingError")]
        public string SendingError { get; set; }

        /// <summary>
        /// Server returned status
        /// </summary>
        [JsonProperty("mailServerResponse")]
        public string MailServerResponse { get; set; }

        /// <summary>
        /// Message object title 
        /// </summary>
        [JsonProperty("subject")]
        public string Subject { get; set; }

        /// <summary>
        /// Message content
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Identifier in the message service provider's information system
        /// </summary>
        [JsonProperty("referenceSending")]
        public string ReferenceSending { get; set; }



        #endregion
    }
}

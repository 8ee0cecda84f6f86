using System;
using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// A mail sequence run for a contact (its steps are ContactSequenceStep rows). It is in
    /// progress while EndedAt is null.
    /// </summary>
    public class ContactSequence : BaseDataObject
    {
        #region Attributes
        [JsonProperty("contactId")]
        public string ContactId { get; set; }

        [JsonProperty("endedAt")]
        public DateTime? EndedAt { get; set; }
        #endregion
    }
}

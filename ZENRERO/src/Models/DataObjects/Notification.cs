using System;
using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// A notification for a user. ReferenceKind tells what ReferenceId points at ("contact" opens
    /// that contact).
    /// </summary>
    public class Notification : BaseDataObject
    {
        #region Attributes
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("kind")]
        public string Kind { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("referenceKind")]
        public string ReferenceKind { get; set; }

        [JsonProperty("referenceId")]
        public string ReferenceId { get; set; }

        [JsonProperty("createdAt")]
        public DateTime? CreatedAt { get; set; }
        #endregion
    }
}

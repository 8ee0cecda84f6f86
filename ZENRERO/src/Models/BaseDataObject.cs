using System;
using Newtonsoft.Json;

namespace ZENRERO.Models
{
    /// <summary>
    /// Base of every synced table row: the id the store keys rows by and the server's last update
    /// time, which incremental pulls compare against.
    /// </summary>
    public class BaseDataObject
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("updatedAt")]
        public DateTimeOffset? UpdatedAt { get; set; }
    }
}

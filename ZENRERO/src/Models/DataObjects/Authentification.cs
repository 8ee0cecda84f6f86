/*
 * Maps the userId, role, token and tokenExpiration JSON fields onto properties.
 */
using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects
{
    public class Authentification
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("role")]
        public string Role { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// Kept as a 64-bit number rather than a DateTime.
        /// </summary>
        [JsonProperty("tokenExpiration")]
        public long TokenExpiration { get; set; }
    }



}

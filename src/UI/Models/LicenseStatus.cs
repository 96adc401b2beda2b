/*
 * Holds the status code and message read from the serial validation JSON reply.
 */
using Newtonsoft.Json;

namespace DorvaTra.UI.Models
{
    class LicenseStatus
    {
        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}

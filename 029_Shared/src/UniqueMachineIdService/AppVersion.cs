/*
 * Version answer of the machine-id service, read from the JSON fields appName and version.
 */
namespace UniqueMachineIdService
{
    public class AppVersion
    {
        [System.Text.Json.Serialization.JsonPropertyName("appName")]
        public string? AppName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("version")]
        public string? Version { get; set; }
    }
}

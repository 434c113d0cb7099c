/*
 * Sends each call to the machine-id service as an HTTP request through one shared SendAsync. The
 * route is joined to the base URL, a body is sent as JSON when one is given, and the answer text
 * is parsed as JSON into the result type.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Shared.Application.service_proxies;

namespace UniqueMachineIdService
{
    /// <summary>
    /// Client of the machine-id service (LinuxUniqueMachineIdService): one method a route. A status other
    /// than success throws ApiException; an empty answer (204) gives the default value.
    /// </summary>
    public class MachineIdService
    {
        private readonly string _baseUrl;
        private readonly HttpClient _httpClient;

        public MachineIdService(string baseUrl, HttpClient httpClient)
        {
            // Trimming the end slash keeps a base URL given with a trailing slash from producing a
            // double slash before the route.
            _baseUrl = baseUrl.TrimEnd('/');
            _httpClient = httpClient;
        }

        public Task<AppVersion> VersionAsync() => SendAsync<AppVersion>(HttpMethod.Get, "MachineId/version");

        public Task<LinuxSystemData> ComputerInfoAsync() => SendAsync<LinuxSystemData>(HttpMethod.Get, "MachineId/computer-info");

        public Task<ComputerUniqueHash> GetHashAsync() => SendAsync<ComputerUniqueHash>(HttpMethod.Get, "MachineId/hash");

        public Task<bool> SetDbo2NumberAsync(PrintRegisterArgument argument) =>
            SendAsync<bool>(HttpMethod.Post, "PrintRegister/set-dbo2-number", argument);

        /// <summary>
        /// The answer must be a quoted JSON string; plain text fails to parse.
        /// </summary>
        public Task<string> ReadDbo2NumberAsync(PrintRegisterArgument argument) =>
            SendAsync<string>(HttpMethod.Post, "PrintRegister/get-dbo2-number", argument);

        public Task<bool> SetKimNumberAsync(PrintRegisterArgument argument) =>
            SendAsync<bool>(HttpMethod.Post, "PrintRegister/set-kim-number", argument);

        public Task<string> ReadKimNumberAsync(PrintRegisterArgument argument) =>
            SendAsync<string>(HttpMethod.Post, "PrintRegister/get-kim-number", argument);

        public Task<string> CheckCupsSettingsAsync() => SendAsync<string>(HttpMethod.Get, "PrintRegister/check-cups-settings");

        private async Task<T> SendAsync<T>(HttpMethod method, string route, object? body = null)
        {
            using var request = new HttpRequestMessage(method, $"{_baseUrl}/{route}");
            request.Content = body == null ? null : JsonContent.Create(body);
            using var response = await _httpClient.SendAsync(request);
            // The body is read before the status check so that the text of an error answer travels
            // in the ApiException.
            var text = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                throw new ApiException($"The HTTP status code of the response was not expected ({(int)response.StatusCode}).",
                    (int)response.StatusCode, text, response.Headers.ToDictionary(h => h.Key, h => h.Value), null);
            }

            // An empty body gives default(T): false for the bool routes and null for the string
            // and object routes. Default JsonSerializer options match property names
            // case-sensitively.
            return text.Length == 0 ? default! : JsonSerializer.Deserialize<T>(text)!;
        }
    }
}

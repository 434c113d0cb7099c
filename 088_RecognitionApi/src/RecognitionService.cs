/*
 * Sends each recognition call as JSON to the server's api/Recognition routes and reads the JSON
 * reply back. A non-success status code throws through EnsureSuccessStatusCode before any body is
 * read.
 */
using System.Net.Http.Json;

namespace RecognitionApi;

/// <summary>
/// Client of the recognition server (087): each call posts to its api/Recognition route.
/// It owns the HttpClient it is given and disposes it.
/// </summary>
public class RecognitionService : IDisposable
{
    private readonly string _baseUrl;
    private readonly HttpClient _httpClient;

    public RecognitionService(string baseUrl, HttpClient httpClient)
    {
        _baseUrl = baseUrl.TrimEnd('/');
        _httpClient = httpClient;
    }

    public async Task InitAsync()
    {
        // Init posts no body and ignores the reply content.
        using var response = await _httpClient.PostAsync($"{_baseUrl}/api/Recognition/init", null);
        response.EnsureSuccessStatusCode();
    }

    public Task<RecognitionTemplate> GetTemplateNameAsync(RecognitionArgs args) => PostAsync<RecognitionTemplate>("templateName", args);

    public Task<RecognitionResult> RecognizeAsync(RecognitionInput input) => PostAsync<RecognitionResult>("recognize", input);

    public Task<RecognitionResult> ReRecognizeAsync(RecognitionInput input) => PostAsync<RecognitionResult>("reRecognize", input);

    public Task<byte[]> BinarizeAsync(RecognitionInput input) => PostAsync<byte[]>("binarize", input);

    private async Task<T> PostAsync<T>(string route, object body)
    {
        using var response = await _httpClient.PostAsJsonAsync($"{_baseUrl}/api/Recognition/{route}", body);
        response.EnsureSuccessStatusCode();
        // A JSON null body yields null for T.
        return await response.Content.ReadFromJsonAsync<T>();
    }

    /// <summary>
    /// Dispose also disposes the HttpClient passed in, so a client that other code still uses must
    /// not be given here.
    /// </summary>
    public void Dispose() => _httpClient.Dispose();
}

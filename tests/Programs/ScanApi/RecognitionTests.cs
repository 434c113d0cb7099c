using System.Net.Http.Json;
using System.Text.Json;
using OpenCvSharp;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Models.Recognition;
using Tests.Recognition;
using Tests.Scan;
using DomainScanService = Scan.Domain.Shared.Contracts.IScanService;

namespace Tests.Programs.ScanApi;

/// <summary>ScanApi's recognition path: pages uploaded into a scan session go to the recognition server.</summary>
public class RecognitionTests
{
    /// <summary>
    /// Uploads a page as a 300 dpi TIFF into a new session and, once the queue has done it, gives
    /// back the stored scan's recognition JSON and image.
    /// </summary>
    private static async Task<(string Json, byte[] Image)> ProcessAsync(Mat page)
    {
        var (host, module, room) = await ScanProcessTests.StartAsync();
        using var _ = host;
        var c = host.Client;
        var id = await (await ScanProcessTests.SessionAsync(c, room)).Content.ReadFromJsonAsync<int>();
        var tiff = page.ImEncode(".tif", [(int)ImwriteFlags.TiffResUnit, 2, (int)ImwriteFlags.TiffXDpi, 300, (int)ImwriteFlags.TiffYDpi, 300]);
        (await c.GetAsync("/api/ScanProcess/initRecognitionModule")).EnsureSuccessStatusCode();
        (await c.PostAsync($"/api/ScanProcess/processImage-develop?examModuleId={module}&scanSessionId={id}",
            new MultipartFormDataContent { { new ByteArrayContent(tiff), "input", "form.tif" } })).EnsureSuccessStatusCode();
        for (var i = 0; i < 600 && !await c.GetFromJsonAsync<bool>("/api/ScanProcess/isEmptyQueue"); i++)
            await Task.Delay(100);
        var scan = Assert.Single(await host.Exam.Get<DomainScanService>().GetDomainScansAsync(room));
        return (scan.ScanFile.RecognitionJson, (await host.Exam.Get<IScanService>().GetScanFileAsync(scan.Id)).Data);
    }

    /// <summary>An answer blank as the station takes it, in landscape with its EAN-13 top right, the digit 7 in Answer1.</summary>
    internal static Mat AnswerBlank()
    {
        using var blank = Cv2.ImDecode(ScanStation.Blank("2200000000019", qr: false), ImreadModes.Grayscale);
        var page = new Mat(2480, 3508, MatType.CV_8UC1, Scalar.All(255));
        new Mat(blank, new Rect(1600, 3150, 700, 220)).CopyTo(new Mat(page, new Rect(2700, 200, 700, 220)));
        // off-white paper: a white page with this little ink counts as empty
        Cv2.Min(page, 240, page);
        return FormImages.Fill(page, marks: true, digit: "7");
    }

    /// <summary>The answers of a recognition JSON: Answer1 and Agreement.</summary>
    internal static void AssertAnswers(string json)
    {
        var result = JsonSerializer.Deserialize<RecognitionResult>(json);
        Assert.Equal(("EgeBlank1", true, true), (result.TemplateName, result.Success, result.AlignmentResult));
        Assert.Equal("7", Assert.Single(result.Fields.Single(f => f.Name == "Answer1").Symbols).Value);
        Assert.Equal("1", Assert.Single(result.Fields.Single(f => f.Name == "Agreement").Symbols).Value);
    }

    /// <summary>The blank fed landscape, or in portrait turned a quarter either way, is turned upright and recognised.</summary>
    [Theory]
    [InlineData(null)]
    [InlineData(RotateFlags.Rotate90Clockwise)]
    [InlineData(RotateFlags.Rotate90Counterclockwise)]
    public async Task MadeForm_IsRecognisedWithItsBlanksTemplate(RotateFlags? feed)
    {
        using var page = AnswerBlank();
        if (feed is { } turn)
            Cv2.Rotate(page, page, turn);

        var (json, _) = await ProcessAsync(page);

        AssertAnswers(json);
    }

    [Fact]
    public async Task PageWithoutTemplate_IsStoredBinarized()
    {
        using var page = new Mat(3508, 2480, MatType.CV_8UC1, Scalar.All(128));

        var (json, image) = await ProcessAsync(FormImages.Fill(page, marks: false, digit: "7"));

        using var stored = Cv2.ImDecode(image, ImreadModes.Grayscale);
        Assert.Null(json);
        Assert.Equal(page.Size(), stored.Size());
        Assert.Equal(0, Cv2.CountNonZero(stored.InRange(Scalar.All(1), Scalar.All(254))));
        Assert.InRange(Cv2.CountNonZero(stored), stored.Total() / 2, stored.Total() - 1);
    }
}

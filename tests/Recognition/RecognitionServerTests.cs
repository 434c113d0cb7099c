/*
 * Runs the recognition server in memory through WebApplicationFactory and calls it with the
 * RecognitionService client on synthetic form images from FormImages. The shared fixture serves
 * the recognize, re-recognize, binarize and failure tests, and each of them calls InitAsync first.
 * The before-init test builds its own factory, so its server has had no client initialize it.
 * FormImages draws the EgeBlank1 layout onto a blank page, with switches for the corner marks, the
 * background gray and the height of the lower marks.
 */
extern alias RecognitionServer;
using Microsoft.AspNetCore.Mvc.Testing;
using OpenCvSharp;
using RecognitionApi;

namespace Tests.Recognition;

public class RecognitionServerTests : IClassFixture<WebApplicationFactory<RecognitionServer::Program>>
{
    private readonly WebApplicationFactory<RecognitionServer::Program> _factory;

    public RecognitionServerTests(WebApplicationFactory<RecognitionServer::Program> factory) => _factory = factory;

    /// <summary>
    /// Every client is initialized before use, because Binarize_BeforeInit_Fails shows the server
    /// refuses binarize requests otherwise.
    /// </summary>
    private async Task<RecognitionService> InitClientAsync()
    {
        var client = new RecognitionService("http://localhost", _factory.CreateClient());
        await client.InitAsync();
        return client;
    }

    /// <summary>
    /// Each call gets a fresh ScanId, so the image and the template name are the only inputs the
    /// tests vary.
    /// </summary>
    private static RecognitionInput Input(byte[] file, string template) => new()
    {
        ScanId = Guid.NewGuid(), File = file, TemplateName = template, BlankType = "Work", BlankSubType = 0, PageNumber = 1
    };

    [Fact]
    public async Task Recognize_MadeForm_ReturnsRecognisedFields()
    {
        using var client = await InitClientAsync();
        var template = await client.GetTemplateNameAsync(new RecognitionArgs { ExamType = "Ege", SubjectCode = 1, BlankType = "BlankResponse", PageNumber = 1 });

        var result = await client.RecognizeAsync(Input(FormImages.Make(marks: true, digit: "7"), template.Name));

        Assert.Equal("EgeBlank1", template.Name);
        Assert.True(result.Success, result.Error);
        Assert.True(result.AlignmentResult, result.AlignmentError);
        Assert.Equal(new[] { "7" }, result.Fields.Single(f => f.Name == "Answer1").Symbols.Select(s => s.Value));
        Assert.Equal("1", result.Fields.Single(f => f.Name == "Agreement").Symbols.Single().Value);
    }

    [Fact]
    public async Task ReRecognize_MadeForm_ReturnsRecognisedFields()
    {
        using var client = await InitClientAsync();

        var result = await client.ReRecognizeAsync(Input(FormImages.Make(marks: true, digit: "4"), "EgeBlank1"));

        Assert.True(result.Success, result.Error);
        Assert.Equal(new[] { "4" }, result.Fields.Single(f => f.Name == "Answer1").Symbols.Select(s => s.Value));
    }

    [Fact]
    public async Task Binarize_ImageWithoutTemplate_ReturnsBlackAndWhiteImage()
    {
        using var client = await InitClientAsync();

        var png = await client.BinarizeAsync(Input(FormImages.Make(marks: false, digit: "7", gray: 128), string.Empty));

        using var image = Cv2.ImDecode(png, ImreadModes.Grayscale);
        Assert.Equal(new Size(3508, 2480), image.Size());
        // The page starts at gray 128, so a binarized result may contain no pixel between 1 and
        // 254, and the next check requires both black and white pixels to remain.
        Assert.Equal(0, Cv2.CountNonZero(image.InRange(Scalar.All(1), Scalar.All(254))));
        Assert.InRange(Cv2.CountNonZero(image), 1, (int)image.Total() - 1);
    }

    [Fact]
    public async Task Recognize_FailsOnUnknownTemplateMissingMarksAndMarksAtOtherAngles()
    {
        using var client = await InitClientAsync();

        var unknown = await client.RecognizeAsync(Input(FormImages.Make(marks: true, digit: "7"), "NoSuchBlank"));
        var noMarks = await client.RecognizeAsync(Input(FormImages.Make(marks: false, digit: "7"), "EgeBlank1"));
        // With bottom 900 the lower marks sit at y 900 instead of 2380, so recognition still
        // succeeds but alignment is expected to fail.
        var squareMarks = await client.RecognizeAsync(Input(FormImages.Make(marks: true, digit: "7", bottom: 900), "EgeBlank1"));
        var noTemplate = await client.GetTemplateNameAsync(new RecognitionArgs { ExamType = "Oge", BlankType = "BlankResponse", PageNumber = 1 });

        Assert.False(unknown.Success);
        Assert.Contains("NoSuchBlank", unknown.Error);
        Assert.False(noMarks.Success);
        Assert.False(noMarks.AlignmentResult);
        Assert.True(squareMarks.Success);
        Assert.False(squareMarks.AlignmentResult);
        // A lookup with no matching template yields an empty name rather than an error.
        Assert.Equal(string.Empty, noTemplate.Name);
    }

    [Fact]
    public async Task Binarize_BeforeInit_Fails()
    {
        // A separate factory, so its server never receives the InitAsync call that the class
        // fixture's server gets from the other tests.
        await using var factory = new WebApplicationFactory<RecognitionServer::Program>();
        using var client = new RecognitionService("http://localhost", factory.CreateClient());

        await Assert.ThrowsAsync<HttpRequestException>(() => client.BinarizeAsync(Input(FormImages.Make(marks: false, digit: "7"), string.Empty)));
    }
}

internal static class FormImages
{
    /// <summary>
    /// A 300 dpi landscape A4 scan of the EgeBlank1 form, shifted by (8, 6): four 50x50 corner marks, a digit
    /// in the first cell of Answer1 and a filled Agreement box. Bottom moves the lower marks.
    /// </summary>
    public static byte[] Make(bool marks, string digit, int gray = 255, int bottom = 2380)
    {
        // Mat takes rows first, so this page is 2480 high and 3508 wide, the size the binarize
        // test expects back.
        using var image = new Mat(2480, 3508, MatType.CV_8UC1, Scalar.All(gray));
        return Fill(image, marks, digit, bottom).ImEncode(".png");
    }

    /// <summary>Draws the form's marks, the digit and the filled box on a page.</summary>
    public static Mat Fill(Mat image, bool marks, string digit, int bottom = 2380)
    {
        if (marks)
            foreach (var (x, y) in new[] { (100, 100), (3408, 100), (100, bottom), (3408, bottom) })
                Cv2.Rectangle(image, new Rect(x - 25 + 8, y - 25 + 6, 50, 50), Scalar.All(0), -1);
        Cv2.PutText(image, digit, new Point(214 + 8, 362 + 6), HersheyFonts.HersheySimplex, 2, Scalar.All(0), 4);
        Cv2.Rectangle(image, new Rect(200 + 8, 500 + 6, 30, 30), Scalar.All(0), -1);
        return image;
    }
}

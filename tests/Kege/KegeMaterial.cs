using System.Diagnostics;
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Kim;
using Kege.Application.Contracts.Services;
using Kege.Domain.Shared.Services;
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;
using Kim.Entities.Entity;
using Kim.Entities.Packages;
using Kim.Extension;
using Kim.Integrations.KimInterface;
using Tests.ExamManagement;

namespace Tests.Kege;

/// <summary>
/// The Kege exam material of KegeApi's tests, made through the program's own services: an exam module of
/// the computer-based exam (subject 25) with one KIM, its participants' answers, the RCOI's certificates.
/// </summary>
internal static class KegeMaterial
{
    internal const int Subject = 25;
    internal const string Br = "2000000000015", Br2 = "2000000000022", Kim1 = "0000001";
    internal static readonly byte[] Attachment = "print(42)"u8.ToArray();
    internal static readonly string Day = $"{ExamStation.ExamDate:yyyy.MM.dd}";

    /// <summary>
    /// An activated module whose package holds one KIM for two participants: a field task with an
    /// attachment and a 2x2 table task, with the demo PDF.
    /// </summary>
    internal static async Task<int> ModuleAsync(ExamStation station)
    {
        var pdf = await station.Get<IDemoKimSource>().GetFileAsync("999.pdf");
        var xml = $"""
            <Variant SubjectCode="25" VariantCode="1" ExamDate="{ExamStation.ExamDate:dd.MM.yyyy}" Duration="235" OVZDuration="325"><Instruction PDFPageNumber="1"/>
            <Question Number="1" Label="1" PDFPageNumber="1"><AnswerProperty AnswerType="Field" Length="10" ValidationAnswerType="1"/>
            <Attachment Number="1" File="a.py" FileName="task1.py" Md5="{Attachment.GetMd5Hash()}"/></Question>
            <Question Number="2" Label="2" PDFPageNumber="1"><AnswerProperty AnswerType="Table" Length="5" ValidationAnswerType="1" TableAnswWidth="2" TableAnswHeight="2"/></Question></Variant>
            """;
        return await station.ActivatedModuleAsync(Subject, (writer, keyId) =>
        {
            var kim = new KimCreator().WriteKim(new VoiceKimItem
            {
                RegistrationNumbers = [new() { RegistrationNumber = Br, KimNumber = Kim1, Variant = 1 }, new() { RegistrationNumber = Br2, KimNumber = "0000002", Variant = 1 }],
                PdfKim = pdf, Metadata = Encoding.UTF8.GetBytes(xml), VoiceKimWav = [new VoiceKimWav { Name = "a.py", Data = Attachment }]
            });
            var file = new CryptoKimCreator().WriteCryptoKim(new CryptoKim { EncryptedKim = writer.Encrypt(kim, true, keyId) });
            return [(PackageType.Package, Guid.NewGuid(), 1, [new PackageKim { FileName = "kim.bin", Kim = file }])];
        });
    }

    /// <summary>The module of <see cref="ModuleAsync"/> with its KIM loaded.</summary>
    internal static async Task<int> LoadedAsync(ExamStation station)
    {
        var id = await ModuleAsync(station);
        await station.Get<IKegeKimService>().LoadInternetPackageAsync(id);
        return id;
    }

    /// <summary>A participant who found the KIM, answered task 1 with "42" and started the exam.</summary>
    internal static async Task<(KegeKimInfo, KegeKimStructure)> AnsweredAsync(ExamStation station, int id)
    {
        var kims = station.Get<IKegeKimService>();
        var info = await kims.FindKimAsync(id, Br);
        var structure = await kims.GetKimStructure(info.KegeKimId);
        await kims.SaveTaskAnswer(structure.Questions[0].Id, [new() { Value = "42" }]);
        await kims.SetKimStartDate(info.KegeKimId);
        return (info, structure);
    }

    internal static string PdfText(byte[] pdf)
    {
        var start = new ProcessStartInfo("pdftotext", "- -") { RedirectStandardInput = true, RedirectStandardOutput = true };
        using var process = Process.Start(start)!;
        process.StandardInput.BaseStream.Write(pdf);
        process.StandardInput.Close();
        return process.StandardOutput.ReadToEnd();
    }

    /// <summary>The RCOI's certificate package: here the token's own certificate, so its key algorithm fits.</summary>
    internal static byte[] CertificatePackage(byte[] certificate)
    {
        using var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
        {
            using (var meta = zip.CreateEntry("package.json").Open())
                JsonSerializer.Serialize(meta, new { RegionCode = ExamStation.Region, PackageDateTime = DateTime.Now });
            using var entry = zip.CreateEntry("rcoi.cer").Open();
            entry.Write(certificate);
        }
        return ms.ToArray();
    }
}

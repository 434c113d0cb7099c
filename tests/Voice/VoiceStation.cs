/*
 * Produces the oral exam's test material. It builds one voice KIM, encrypts it with the caller's
 * GOST key and wraps it as an internet package entry. It also records WebM sound with ffmpeg and
 * zips the station's certificate into a certificate package. The same constants fill both the
 * KIM's registration entry and its metadata, so these pieces stay consistent.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Text.Json;
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;
using Kim.Crypto.Infrastructure;
using Kim.Entities.Entity;
using Kim.Entities.Packages;
using Kim.Integrations.KimInterface;
using Kim.Serializer.Serializer;
using Tests.ExamManagement;

namespace Tests.Voice;

/// <summary>The oral exam's material: one participant KIM in the internet package, recordings and a certificate package.</summary>
public static class VoiceStation
{
    public const int Subject = 29;
    public const string RegNumber = "2500000000003", KimNumber = "0000001";
    public static readonly byte[] Pdf = "%PDF-1.4 kim"u8.ToArray(), TaskAudio = "OggS task"u8.ToArray();

    public static IEnumerable<(PackageType, Guid, int, List<PackageKim>)> Material(GostCryptoService writer, int keyId)
    {
        // The metadata holds one task with one item and one answer, and the item's file name
        // matches the recording name stored in the KIM.
        var metadata = new VoiceKimMetaData
        {
            KimNumber = KimNumber, SubjectCode = Subject,
            Tasks = [new() { Number = 1, Label = "Task 1", TaskItems = [new() { Number = 1, WavName = "task1.ogg", Answers = [new() { Number = 1, AnswerDuration = 60, IsLast = true }] }] }],
        };
        // The KIM is first written in plain form, then encrypted with the given key id and wrapped
        // in a CryptoKim file.
        var kim = new KimCreator().WriteKim(new VoiceKimItem
        {
            RegistrationNumbers = [new() { RegistrationNumber = RegNumber, KimNumber = KimNumber, Variant = 1 }],
            VoiceKimWav = [new VoiceKimWav { Name = "task1.ogg", Data = TaskAudio }],
            PdfKim = Pdf,
            Metadata = XSerializer.Serialize(metadata),
        });
        var file = new CryptoKimCreator().WriteCryptoKim(new CryptoKim { EncryptedKim = writer.Encrypt(kim, true, keyId) });
        return [(PackageType.Internet, Guid.NewGuid(), 1, [new PackageKim { FileName = "kim.bin", Kim = file }])];
    }

    /// <summary>A second of sound recorded as the browser sends it (WebM, Opus), made with ffmpeg.</summary>
    public static byte[] Webm(int hz = 440)
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".webm");
        // This needs ffmpeg on the PATH. WaitForExit ensures the file is complete before it is
        // read, and the temporary file is deleted after reading.
        using (var ffmpeg = Process.Start("ffmpeg", $"-loglevel error -f lavfi -i sine=frequency={hz}:duration=1 -c:a libopus {file}"))
            ffmpeg.WaitForExit();
        var data = File.ReadAllBytes(file);
        File.Delete(file);
        return data;
    }

    /// <summary>A certificate package of the station's region holding the loaded token's (GOST) certificate.</summary>
    public static byte[] CertificatePackage(ExamStation exam)
    {
        var cert = exam.Get<Crypto.Application.Contracts.Services.ICryptoService>().GetCertificate();
        using var ms = new MemoryStream();
        // The archive is disposed at the end of this block, so its central directory is written
        // before ms.ToArray copies the bytes.
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
        {
            // In Create mode only one entry stream may be open at a time, so package.json is
            // closed before the certificate entry is created.
            using (var meta = zip.CreateEntry("package.json").Open())
                JsonSerializer.Serialize(meta, new { RegionCode = ExamStation.Region, PackageDateTime = DateTime.Now });
            using var entry = zip.CreateEntry("specialist.cer").Open();
            entry.Write(cert.RawData);
        }
        return ms.ToArray();
    }
}

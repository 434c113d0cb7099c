using System.Diagnostics;
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Kege.Application;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Export;
using Kege.Application.Contracts.Models.Kim;
using Kege.Application.Contracts.Services;
using Kege.Domain;
using Kege.Domain.Shared.Extensions;
using Kege.Domain.Shared.Services;
using Kege.Ef;
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;
using Kim.Entities.Entity;
using Kim.Entities.Packages;
using Kim.Extension;
using Kim.Integrations.Enums;
using Kim.Integrations.KimInterface;
using Kim.ProtocolEntities.Enums;
using Kim.ProtocolEntities.Protocols;
using Kim.Serializer.Serializer;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Print.Application.Ege;
using Reports.Domain;
using Shared.Application.Contracts.Enums;
using Tests.ExamManagement;
using Tests.Print;
using KimSoftware = Kim.ProtocolEntities.Items.RegisteredSoftware;

namespace Tests.Kege;

/// <summary>
/// KegeApi's jobs on an exam module of the computer-based exam (subject 25), with the Kege areas
/// registered as App.Configuration.Ege joins them. The tests share the user's working folder, so they
/// run one after another (one class), and print on the CUPS queue of the print tests.
/// </summary>
[Collection("cups")]
public class KegeTests
{
    private const int Subject = 25;
    private const string Br = "2000000000015", Br2 = "2000000000022", Kim1 = "0000001";
    private static readonly byte[] Attachment = "print(42)"u8.ToArray();
    private static readonly string Day = $"{ExamStation.ExamDate:yyyy.MM.dd}";

    private static ExamStation Station(string umiUrl = null) => new((s, c) =>
    {
        if (umiUrl != null)
            s.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddConfiguration(c)
                .AddInMemoryCollection(new Dictionary<string, string> { ["UmiWebApiBaseUrl"] = umiUrl }).Build());
        s.ConfigureReports();
        s.ConfigurePrintEge();
        s.ConfigureKegeApplication();
        s.ConfigureKegeDomain();
        s.ConfigureKegeEf(c);
    });

    /// <summary>
    /// An activated module whose package holds one KIM for two participants: a field task with an
    /// attachment and a 2x2 table task, with the demo PDF. The KIM is loaded.
    /// </summary>
    private static async Task<int> LoadedAsync(ExamStation station)
    {
        var pdf = await station.Get<IDemoKimSource>().GetFileAsync("999.pdf");
        var xml = $"""
            <Variant SubjectCode="25" VariantCode="1" ExamDate="{ExamStation.ExamDate:dd.MM.yyyy}" Duration="235" OVZDuration="325"><Instruction PDFPageNumber="1"/>
            <Question Number="1" Label="1" PDFPageNumber="1"><AnswerProperty AnswerType="Field" Length="10" ValidationAnswerType="1"/>
            <Attachment Number="1" File="a.py" FileName="task1.py" Md5="{Attachment.GetMd5Hash()}"/></Question>
            <Question Number="2" Label="2" PDFPageNumber="1"><AnswerProperty AnswerType="Table" Length="5" ValidationAnswerType="1" TableAnswWidth="2" TableAnswHeight="2"/></Question></Variant>
            """;
        var id = await station.ActivatedModuleAsync(Subject, (writer, keyId) =>
        {
            var kim = new KimCreator().WriteKim(new VoiceKimItem
            {
                RegistrationNumbers = [new() { RegistrationNumber = Br, KimNumber = Kim1, Variant = 1 }, new() { RegistrationNumber = Br2, KimNumber = "0000002", Variant = 1 }],
                PdfKim = pdf, Metadata = Encoding.UTF8.GetBytes(xml), VoiceKimWav = [new VoiceKimWav { Name = "a.py", Data = Attachment }]
            });
            var file = new CryptoKimCreator().WriteCryptoKim(new CryptoKim { EncryptedKim = writer.Encrypt(kim, true, keyId) });
            return [(PackageType.Package, Guid.NewGuid(), 1, [new PackageKim { FileName = "kim.bin", Kim = file }])];
        });
        await station.Get<IKegeKimService>().LoadInternetPackageAsync(id);
        return id;
    }

    /// <summary>A participant who found the KIM, answered task 1 with "42" and started the exam.</summary>
    private static async Task<(KegeKimInfo, KegeKimStructure)> AnsweredAsync(ExamStation station, int id)
    {
        var kims = station.Get<IKegeKimService>();
        var info = await kims.FindKimAsync(id, Br);
        var structure = await kims.GetKimStructure(info.KegeKimId);
        await kims.SaveTaskAnswer(structure.Questions[0].Id, [new() { Value = "42" }]);
        await kims.SetKimStartDate(info.KegeKimId);
        return (info, structure);
    }

    private static async Task<T> Fails<T>(Func<Task> call) where T : Exception => await Assert.ThrowsAsync<T>(call);

    private static string PdfText(byte[] pdf)
    {
        var start = new ProcessStartInfo("pdftotext", "- -") { RedirectStandardInput = true, RedirectStandardOutput = true };
        using var process = Process.Start(start)!;
        process.StandardInput.BaseStream.Write(pdf);
        process.StandardInput.Close();
        return process.StandardOutput.ReadToEnd();
    }

    [Fact]
    public async Task InternetPackage_IsLoadedAndTheKimFoundReadWithItsPdfAndAttachmentThenUnloaded()
    {
        using var station = Station();
        var id = await LoadedAsync(station);
        var kims = station.Get<IKegeKimService>();
        Assert.True(kims.IsKimLoaded(id));

        var info = await kims.FindKimAsync(id, Br);
        Assert.Equal((Kim1, 1), (info.KimNumber, info.Variant));
        var structure = kims.ReadKimStructure(id, Kim1);
        Assert.Equal([AnswerType.Field, AnswerType.Table], structure.Questions.Select(q => q.AnswerProperty.AnswerType));
        Assert.Equal("task1.py", structure.Questions[0].Attachments.Single().FileName);
        var pdf = kims.GetKimPdf(id, Kim1, true).Data;
        Assert.Contains("Demo KIM 999", PdfText(pdf));
        Assert.NotEqual(pdf, kims.GetKimPdf(id, Kim1, false).Data);

        var work = (await station.Get<IWorkingDirectoryService>().CreateWorkingDirectoryAsync()).Path;
        await kims.CreateWorkingDirectory(id, Kim1);
        var saved = Path.Combine(work, Day, $"KEGE_KIM_{Kim1}", $"KIM_{Kim1}_task1.py");
        await kims.DownloadAttachment(id, Kim1, "a.py", "task1.py", Attachment.GetMd5Hash());
        Assert.Equal(Attachment, await File.ReadAllBytesAsync(saved));
        File.Delete(saved);
        Assert.StartsWith("Хэш файла не соответствует", (await Fails<InvalidOperationException>(() => kims.DownloadAttachment(id, Kim1, "a.py", "task1.py", "0"))).Message);
        Assert.False(File.Exists(saved));
        Assert.Equal("Вложение не найдено: b.py", (await Fails<InvalidOperationException>(() => kims.DownloadAttachment(id, Kim1, "b.py", "b.py", ""))).Message);
        await station.Get<IWorkingDirectoryService>().DeleteExamWorkingDirectoryAsync(id);

        Assert.StartsWith("Введённый номер бланка регистрации не найден", (await Fails<InvalidOperationException>(() => kims.FindKimAsync(id, "2000000000039"))).Message);
        Assert.StartsWith("Введён некорректный номер", (await Fails<InvalidOperationException>(() => kims.FindKimAsync(id, "2000000000016"))).Message);
        Assert.Equal("КИМ не загружен", Assert.Throws<InvalidOperationException>(() => kims.ReadKimStructure(id, "0000009")).Message);
        kims.UnloadInternetPackage(id);
        Assert.False(kims.IsKimLoaded(id));
        Assert.Equal("КИМ не загружены.", Assert.Throws<InvalidOperationException>(() => kims.ReadKimStructure(id, Kim1)).Message);
        Assert.Equal("В оперативной памяти нет документа", Assert.Throws<InvalidOperationException>(() => kims.GetKimPdf(id, Kim1, true)).Message);
    }

    [Fact]
    public async Task LoadInternetPackage_NeedsThePackageAndAnActivatedKey()
    {
        using var station = Station();
        await station.SaveStationAsync();
        var id = await station.CreateModuleAsync(station.WritePackage(Subject));
        var kims = station.Get<IKegeKimService>();
        Assert.Equal("Ключ доступа к ЭМ не активирован.", (await Fails<InvalidOperationException>(() => kims.LoadInternetPackageAsync(id))).Message);
        Assert.Equal("Интернет-пакет не загружен", (await Fails<InvalidOperationException>(() => kims.LoadInternetPackageAsync(id + 100))).Message);
        Assert.Equal("КИМ не загружены.", (await Fails<InvalidOperationException>(() => kims.FindKimAsync(id, Br))).Message);
    }

    [Fact]
    public async Task Answers_AttemptsDatesHashAndProtocol()
    {
        using var station = Station();
        var id = await LoadedAsync(station);
        var kims = station.Get<IKegeKimService>();
        var (info, structure) = await AnsweredAsync(station, id);
        var table = structure.Questions[1].Id;
        await kims.SaveTaskAnswer(table, [new() { Row = 0, Column = 0, Value = "a" }, new() { Row = 1, Column = 0, Value = "b" }]);
        var cells = (await kims.GetTasksByKimId(info.KegeKimId))[1].AnswerValue;
        cells[0].Column = 1;
        cells[0].Value = "x";
        await kims.SaveTaskAnswer(table, [cells[0]]);
        var answers = await kims.GetTasksByKimId(info.KegeKimId);
        Assert.Equal(("42", "x"), (answers[0].AnswerValue.Single().Value, answers[1].AnswerValue.Single().Value));

        await kims.DeleteAnswersByTaskId(table);
        await kims.SaveTaskAnswer(table, [new() { Row = 0, Column = 1, Value = "x" }]);
        // the KIM number, then each task's number and answer; table cells column by column
        var hash = (await kims.GetAnswersHash(info.KegeKimId)).HashValue;
        Assert.Equal(KimHashSumExtensions.GetSha512Hash(Kim1 + "142" + "2" + "2" + "2x" + "2"), hash);

        Assert.Equal(info.KegeKimId, (await kims.GetLatestKim(id)).KegeKimId);
        await kims.SetKimFinishDate(info.KegeKimId);
        var done = await kims.SetConfirmationDate(info.KegeKimId, true);
        Assert.True(done.IsFinished);
        Assert.NotNull(done.AgreementDate);
        Assert.EndsWith("экзамен уже был завершен.", (await Fails<InvalidOperationException>(() => kims.FindKimAsync(id, Br))).Message);
        Assert.Equal("Нет КЕГЭ для данного модуля", (await Fails<InvalidOperationException>(() => kims.GetLatestKim(id))).Message);

        var protocol = PdfText((await kims.GetProtocolPdf(info.KegeKimId)).Data);
        Assert.Contains($"Номер КИМ: {Kim1}", protocol);
        Assert.Contains(hash, protocol);
        Assert.Contains("42", protocol);
        Assert.Contains("x", protocol);

        // a second participant who never started is an attempt that is cleared
        var other = await kims.FindKimAsync(id, Br2);
        Assert.Equal(other.KegeKimId, (await kims.GetLatestKim(id)).KegeKimId);
        await kims.DeleteNotStartedAttemptsAsync(id);
        await Fails<InvalidOperationException>(() => kims.GetLatestKim(id));
        await kims.ResetExam(id, Br);
        Assert.NotEqual(info.KegeKimId, (await kims.FindKimAsync(id, Br)).KegeKimId);
        await kims.ClearKegeExamData(id);
        await Fails<InvalidOperationException>(() => kims.GetLatestKim(id));
    }

    [Fact]
    public async Task DemoKim_IsCreatedReadWithItsAttachmentAndDeleted()
    {
        using var station = Station();
        await station.SaveStationAsync();
        var id = await station.CreateModuleAsync(station.WritePackage(Subject));
        var demo = station.Get<IDemoKimService>();
        var work = (await station.Get<IWorkingDirectoryService>().CreateWorkingDirectoryAsync()).Path;

        var info = await demo.CreateDemoKim(id);
        Assert.Equal(("0987654345", "2000000000008", 999), (info.KimNumber, info.RegNumber, info.Variant));
        var structure = await demo.GetKimStructure(info.KegeKimId);
        Assert.Equal(structure.Questions.Select(q => q.Id), (await demo.GetTasksByKimId(info.KegeKimId)).Select(q => q.Id));
        Assert.Contains("Demo KIM 999", PdfText((await demo.GetKimPdf(info.KimNumber, true)).Data));
        var attachment = structure.Questions[0].Attachments.Single();
        await demo.DownloadAttachment(id, attachment.FileName, attachment.File, attachment.Md5);
        Assert.True(File.Exists(Path.Combine(work, Day, "TECH_KIM_0987654345", "KIM_0987654345_" + attachment.FileName)));

        await demo.DeleteWorkingDirectory(id);
        Assert.False(Directory.Exists(Path.Combine(work, Day, "TECH_KIM_0987654345")));
        await demo.DeleteDemoKim(info.KegeKimId);
        await Fails<InvalidOperationException>(() => demo.DownloadAttachment(id, attachment.FileName, attachment.File, attachment.Md5));
        Assert.Equal("В БД нет записей о КИМ", (await Fails<InvalidOperationException>(() => demo.GetKimStructure(info.KegeKimId))).Message);
    }

    /// <summary>The RCOI's certificate package: here the token's own certificate, so its key algorithm fits.</summary>
    private static byte[] CertificatePackage(byte[] certificate)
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

    [Fact]
    public async Task Answers_AreExportedCheckedAndPackedWithTheOldFilesListed()
    {
        using var station = Station();
        var id = await LoadedAsync(station);
        var export = station.Get<IExportService>();
        Assert.False(await export.IsUsedAsync(id));
        var (info, _) = await AnsweredAsync(station, id);
        Assert.True(await export.IsUsedAsync(id));
        var drive = Path.Combine(station.Dir, "drive");
        await export.SaveToEncryptFile(id, drive);
        var item = Assert.Single(await export.GetListAsync(id));
        Assert.Equal((Br, Kim1, 1, (await station.Get<IKegeKimService>().GetAnswersHash(info.KegeKimId)).HashValue), (item.BrNumber, item.KimNumber, item.AnswerCount, item.HashSum));
        Assert.NotNull(item.SaveDateTime);

        var packages = station.Get<IPackageService>();
        var folder = Path.Combine(drive, "KEGE_exam", $"77-25-{ExamStation.ExamDate:yyyyMMdd}-1234-0101");
        await File.WriteAllTextAsync(Path.Combine(folder, "broken"), "x");
        var found = await packages.CheckAsync(id, drive);
        Assert.Equal([(false, "Файл не читается"), (true, "Успешно")], found.Select(f => (f.Success, f.Reason)));
        Assert.Equal((Subject, ExamStation.Auditorium, 1), (found[1].SubjectCode, found[1].AuditoriumCode, found[1].ComputerNumber));
        Assert.StartsWith("Ответы не найдены", (await Fails<InvalidOperationException>(() => packages.CheckAsync(id, station.Dir))).Message);

        List<KegeExportPackageParams> answers = [new() { FullFileName = found[1].FullFileName }];
        Assert.StartsWith("Выполните загрузку пакета с сертификатами", (await Fails<InvalidOperationException>(() => packages.PackAsync(id, answers, drive))).Message);
        var token = station.Get<Crypto.Application.Contracts.Services.ICryptoService>().GetCertificate();
        await station.Get<ICertificatePackageService>().SaveAsync(CertificatePackage(token.RawData), "rcoi.zip");
        var blank = await packages.PackAsync(id, answers, drive);
        Assert.Contains("Информатика", PdfText(await File.ReadAllBytesAsync(blank.Name)));
        var old = await packages.GetOldExportFiles(id, drive);
        Assert.Equal([".kbnk", ".pdf"], old.Select(o => Path.GetExtension(o.FileName)).Order());
        packages.DeleteOldExportFiles(old);
        Assert.Empty(await packages.GetOldExportFiles(id, drive));
    }

    [Fact]
    public async Task Reports_ActsAndJournal_WithRegisteredSoftwareTechKimAndWorkingDirectory()
    {
        using var station = Station(global::Tests.Programs.Hosts.MachineIdService);
        var id = await LoadedAsync(station);
        var software = station.Get<IKegeSoftware>();
        Assert.Contains("LibreOffice Writer", software.GetSoftwareSettings().SoftwareOptions[SoftwareTypes.TextEditor].Select(s => s.Name));
        Assert.Null(await software.GetRegisteredSoftware());
        var sft = Path.Combine(station.Dir, "list.sft");
        await File.WriteAllTextAsync(sft, Convert.ToBase64String(Encoding.UTF8.GetBytes(XSerializer.SerializeToStr(new List<KimSoftware>
        {
            new() { Name = "Python", Version = "3.11", SoftwareType = SoftwareTypes.ProgrammingEnvironment, ProgrammingLanguage = ProgrammingLanguage.Python | ProgrammingLanguage.Cpp },
            new() { Name = "Calc", Version = "7", SoftwareType = SoftwareTypes.Spreadsheet },
        }))));
        var list = software.GetSoftwareListFromFile(sft);
        Assert.Equal([ProgrammingLanguage.Python, ProgrammingLanguage.Cpp], list[0].ProgrammingLanguages.Select(l => l.Language));
        await software.SaveRegisteredSoftware(list);
        var python = (await software.GetRegisteredSoftware()).Software.Single(s => s.Name == "Python");
        python.ProgrammingLanguages.RemoveAt(1);
        await software.SaveRegisteredSoftware([python]);
        Assert.Equal(ProgrammingLanguage.Python, Assert.Single(Assert.Single((await software.GetRegisteredSoftware()).Software).ProgrammingLanguages).Language);
        Assert.Throws<FormatException>(() => software.GetSoftwareListFromFile(station.Dir + "/list.txt"));
        await File.WriteAllTextAsync(sft, "not base64");
        Assert.Throws<FormatException>(() => software.GetSoftwareListFromFile(sft));

        var tech = station.Get<IKegeTechKimService>();
        Assert.Null(await tech.GetAsync(id));
        await tech.SaveAsync(new KegeTechKim { Id = id, QualityDisplay = "100%", SaveAnswers = "Да", SaveAttachments = "Да" });
        Assert.Equal("100%", (await tech.GetAsync(id)).QualityDisplay);
        await station.Get<IPassportService>().CreatePassportAsync(id, new PassportItem { Result = "Готов", TechSpecks = "", Software = "" });

        var dirs = station.Get<IWorkingDirectoryService>();
        var work = await dirs.CreateWorkingDirectoryAsync();
        Assert.Equal(work.Path, (await dirs.CreateWorkingDirectoryAsync()).Path);
        Directory.CreateDirectory(Path.Combine(work.Path, Day));
        Assert.True(await dirs.IsExamWorkingDirectoryExistsAsync(id));
        await dirs.DeleteExamWorkingDirectoryAsync(id);
        Assert.False(await dirs.IsExamWorkingDirectoryExistsAsync(id));
        Assert.Equal("Модуль не найден", (await Fails<InvalidOperationException>(() => dirs.IsExamWorkingDirectoryExistsAsync(id + 100))).Message);

        var reports = station.Get<IReportService>();
        var path = Path.Combine(station.Dir, "reports");
        string Pdf(string name) => PdfText(File.ReadAllBytes(Directory.GetFiles(path, name, SearchOption.AllDirectories).Single()));
        await reports.SaveTechReadyActAsync(id, path);
        await reports.SaveProtocol0103Async(id, path);
        var protocol = Pdf($"PROTOCOL_KEGE_77_1234_{ExamStation.ExamDate:yyyyMMdd}_25-ИНФ_0101_001.pdf");
        Assert.Contains("Протокол технической готовности", protocol);
        Assert.Contains("100%", protocol);
        Assert.Contains("Python", protocol);
        var end = $"PROTOCOL_KEGE_END_77_1234_{ExamStation.ExamDate:yyyyMMdd}_25-ИНФ_0101_001.pdf";
        await reports.SaveEndExamProtocolAsync(id, EndExamReason.Technical, path);
        Assert.Contains("не использовалась", Pdf(end));
        var (info, _) = await AnsweredAsync(station, id);
        await reports.SaveEndExamProtocolAsync(id, EndExamReason.Standard, path);
        Assert.Contains((await station.Get<IKegeKimService>().GetAnswersHash(info.KegeKimId)).HashValue, Pdf(end));
        await reports.SaveJournalAsync(id, path, 1);
        var journal = await station.Get<IBSerializer>().DeserializeAsync<ProtocolKegeReport>(
            File.ReadAllBytes(Directory.GetFiles(path, "*_PROTOCOLKEGEREPORT_*.dat", SearchOption.AllDirectories).Single()));
        Assert.Equal((Kim1, 1, Kim.Common.Infrastructure.Enums.EndExamReason.Break), (journal.KimNumber, journal.TaskCount, journal.Reason));
        Assert.Single(Directory.GetFiles(path, "*_ACTKEGEREPORT_*.dat", SearchOption.AllDirectories));
        Assert.Equal("Принтер не настроен", (await Fails<InvalidOperationException>(() => reports.PrintProtocol0103Async(id))).Message);
        await station.Get<IEquipmentService>().SaveEquipmentAsync(new Equipment { EquipmentType = EquipmentType.Printer, Name = PrintStation.Printer, SysName = "", ChangeDate = DateTime.Now });
        Assert.Contains("%PDF", Encoding.ASCII.GetString(await PrintStation.PrintedAsync(() => reports.PrintProtocol0103Async(id))));
    }

    [Fact]
    public async Task AudioInstruction_IsTheEmbeddedOgg()
    {
        using var station = Station();
        Assert.Equal("OggS"u8.ToArray(), (await station.Get<IAudioInstructionService>().GetInstructionAsync())[..4]);
    }
}

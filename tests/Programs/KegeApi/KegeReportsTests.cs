/*
 * Drives KegeApi's report endpoints against a started host. The test first stores, through the
 * program's own services, the registered software, tech KIM, passport and working directory that
 * the reports read. It then calls each save endpoint with one reports folder and reads back what
 * was written. Acts and journals are deserialized with the binary serializer, and protocols are
 * PDFs whose extracted text is searched. Printing is checked last: it is refused while no printer
 * is stored, then captured once a printer equipment record is saved.
 */
using System.Text;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Services;
using Kim.ProtocolEntities.Enums;
using Kim.ProtocolEntities.Protocols;
using Kim.Serializer.Serializer;
using Tests.ExamManagement;
using Tests.Print;
using static Tests.Kege.KegeMaterial;
using RegisteredSoftware = Kege.Application.Contracts.Models.Software.RegisteredSoftware;

namespace Tests.Programs;

/// <summary>KegeApi's reports: the technical-readiness act, the protocols (saved and printed) and the journal.</summary>
[Collection("cups")]
public class KegeReportsTests
{
    private const string Api = "/api/KegeReports/";

    [Fact]
    public async Task Reports_ActsProtocolsAndJournalAreSavedAndPrinted()
    {
        using var host = KegeApiHost.Start();
        var c = host.Client;
        // id is the exam module that every stored record and endpoint call below refers to.
        var id = await LoadedAsync(host.Exam);
        // what the user did before: the registered software, the tech KIM, the passport, the working directory
        await host.Exam.Get<IKegeSoftware>().SaveRegisteredSoftware([new RegisteredSoftware { Name = "Python", Version = "3.11", SoftwareType = SoftwareTypes.ProgrammingEnvironment, ProgrammingLanguages = [] }]);
        await host.Exam.Get<IKegeTechKimService>().SaveAsync(new KegeTechKim { Id = id, QualityDisplay = "100%", SaveAnswers = "Да", SaveAttachments = "Да" });
        await host.Exam.Get<IPassportService>().CreatePassportAsync(id, new PassportItem { Result = "Готов", TechSpecks = "", Software = "" });
        await host.Exam.Get<IWorkingDirectoryService>().CreateWorkingDirectoryAsync();

        var path = Path.Combine(host.Exam.Dir, "reports");
        // Pdf searches the whole reports folder for the given name and returns the extracted text.
        // Single throws if no file or several files match, so each save must leave exactly one
        // such file.
        string Pdf(string name) => PdfText(File.ReadAllBytes(Directory.GetFiles(path, name, SearchOption.AllDirectories).Single()));
        await c.Call("POST", $"{Api}saveTechReadyAct?examModuleId={id}&path={path}");
        var act = await host.Exam.Get<IBSerializer>().DeserializeAsync<Kim.ProtocolEntities.Acts.ActKegeReport>(
            File.ReadAllBytes(Directory.GetFiles(path, "*_ACTKEGEREPORT_*.dat", SearchOption.AllDirectories).Single()));
        // Region 77 and station 1234 are the same numbers that the protocol file names below are
        // built from.
        Assert.Equal((77, 1234), (act.Passport.Region, act.Passport.StationCode));
        await c.Call("POST", $"{Api}saveProtoco0103?examModuleId={id}&path={path}");
        // The expected name embeds the region and station asserted above and the exam date. If the
        // program's naming changes, Single finds no file and the test fails here.
        var protocol = Pdf($"PROTOCOL_KEGE_77_1234_{ExamStation.ExamDate:yyyyMMdd}_25-ИНФ_0101_001.pdf");
        Assert.Contains("Протокол технической готовности", protocol);
        Assert.Contains("100%", protocol);
        Assert.Contains("Python", protocol);

        // the end protocol is K01 while no KIM was started, then K with the answers' hash
        var end = $"PROTOCOL_KEGE_END_77_1234_{ExamStation.ExamDate:yyyyMMdd}_25-ИНФ_0101_001.pdf";
        await c.Call("POST", $"{Api}saveEndExamProtocol?examModuleId={id}&endExamReason=Technical&path={path}");
        Assert.Contains("не использовалась. Причина: Technical", Pdf(end));
        // AnsweredAsync supplies the KegeKimId whose answers hash the second end protocol must
        // contain. That protocol is saved under the same name, so Pdf(end) must still find a
        // single file.
        var (info, _) = await AnsweredAsync(host.Exam, id);
        await c.Call("POST", $"{Api}saveEndExamProtocol?examModuleId={id}&endExamReason=Standard&path={path}");
        Assert.Contains((await host.Exam.Get<IKegeKimService>().GetAnswersHash(info.KegeKimId)).HashValue, Pdf(end));

        // The journal saved with finishType=1 is expected to carry KIM Kim1, one task and reason
        // Break.
        await c.Call("POST", $"{Api}saveJournal?examModuleId={id}&path={path}&finishType=1");
        var journal = await host.Exam.Get<IBSerializer>().DeserializeAsync<ProtocolKegeReport>(
            File.ReadAllBytes(Directory.GetFiles(path, "*_PROTOCOLKEGEREPORT_*.dat", SearchOption.AllDirectories).Single()));
        Assert.Equal((Kim1, 1, Kim.Common.Infrastructure.Enums.EndExamReason.Break), (journal.KimNumber, journal.TaskCount, journal.Reason));

        // Both print endpoints are refused with the printer-not-configured text until an equipment
        // record of type Printer is saved.
        Assert.Equal("Принтер не настроен", await c.Fails("POST", $"{Api}printProtoco0103?examModuleId={id}"));
        Assert.Equal("Принтер не настроен", await c.Fails("POST", $"{Api}printEndExamProtocol?examModuleId={id}&endExamReason=Standard"));
        await host.Exam.Get<IEquipmentService>().SaveEquipmentAsync(new Equipment { EquipmentType = EquipmentType.Printer, Name = PrintStation.Printer, SysName = "", ChangeDate = DateTime.Now });
        // The bytes PrintedAsync returns for the call must contain a PDF header.
        Assert.Contains("%PDF", Encoding.ASCII.GetString(await PrintStation.PrintedAsync(() => c.Call("POST", $"{Api}printProtoco0103?examModuleId={id}"))));
        Assert.Contains("%PDF", Encoding.ASCII.GetString(await PrintStation.PrintedAsync(() => c.Call("POST", $"{Api}printEndExamProtocol?examModuleId={id}&endExamReason=Standard"))));
    }
}

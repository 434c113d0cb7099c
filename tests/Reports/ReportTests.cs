/*
 * Builds the report services the way the EGE configuration registers them, with an EgeStation
 * DispatchProxy answering the station's configuration and computer-identity calls, and checks
 * three paths. The report builder fills an HTML template from a ReportModel and prints it to PDF,
 * and the PDF builder stamps, creates and merges documents. The model factory fills only the
 * report interfaces its model type implements. A print protocol is saved under its report name and
 * read back with the serializer. PdfText turns each PDF back into searchable text by running
 * pdftotext.
 */
using System.Diagnostics;
using System.Reflection;
using ExamManagement.Application.Contracts.Models;
using Kim.Common.Infrastructure.Entities;
using Kim.Common.Infrastructure.Enums;
using Kim.ProtocolEntities.Items;
using Kim.ProtocolEntities.Protocols;
using Kim.Serializer.Serializer;
using Microsoft.Extensions.DependencyInjection;
using Reports.Application.Services.PrintProtocol;
using Reports.Application.Services.ReportModel;
using Reports.Domain;
using Reports.Domain.Contracts.Models;
using Reports.Domain.Contracts.Services;
using Scheduler.Core.Enums;
using Shared.Application;
using Shared.Application.Contracts.Services;
using Shared.Domain;
using Shared.Domain.Contracts;
using Shared.Domain.Contracts.Pdf;

namespace Tests.Reports;

/// <summary>
/// Reports as App.Configuration.Ege registers them (ConfigureReports, ConfigureSharedDomain): HTML
/// templates printed by Debian's chromium, PDFs stamped and merged by the iText replacement; the PDF
/// text is read back with poppler's pdftotext.
/// </summary>
public class ReportTests
{
    private readonly ServiceProvider _services;

    public ReportTests()
    {
        var services = new ServiceCollection();
        // Both interfaces are served by EgeStation proxies, which answer only the member names
        // listed in its switch.
        services.AddSingleton(DispatchProxy.Create<IConfigurationService, EgeStation>())
            .AddSingleton<IBSerializer, CryptoSerializerEge>();
        services.ConfigureSharedApplicationServices();
        services.AddSingleton(DispatchProxy.Create<IComputerInfoService, EgeStation>());
        services.ConfigureSharedDomain();
        services.ConfigureReports();
        _services = services.BuildServiceProvider();
    }

    [Fact]
    public async Task ReportBuilder_PrintsTheTemplateFilledFromTheModel_AndThePdfBuilderStampsAndMergesIt()
    {
        var model = _services.GetRequiredService<IReportModelFactory>().CreateModel<ReportModel>()
            .Set(new ExamModule { SubjectCode = 2, SubjectName = "Математика", ExamDate = new DateTime(2025, 6, 3), IsReserve = true })
            .Set(new Station { RegionCode = 5, MsuCode = 12, StationCode = 123, ComputerNumber = 4 })
            .Set(new Auditorium { Code = 7 });
        var template = new Template("<html><body><h1>Протокол {{SubjectCode}} {{SubjectName}}</h1>"
            + "<p>Регион {{RegionCode}}, ППЭ {{StationCode}}, аудитория {{AuditoriumCode}}, место {{PositionNumber}}, дата {{ExamDate}}</p>"
            + "<p>{{#if IsReserve}}<b>Резерв</b>{{else}}Основная{{/if}} {{CreateDate}}</p></body></html>");

        var report = await _services.GetRequiredService<IReportBuilder>().BuildAsync(model.GetModel(), template);

        var text = PdfText(report);
        // These expectations trace the builder's formatting: subject 2 prints as 02 with an
        // upper-cased name, region 5 as 05, station 123 as 0123, auditorium 7 as 0007, computer 4
        // as place 004, and the date as 03062025.
        Assert.Contains("Протокол 02 МАТЕМАТИКА", text);
        Assert.Contains("Регион 05, ППЭ 0123, аудитория 0007, место 004, дата 03062025", text);
        Assert.Contains($"Резерв {model.CreateDate:dd.MM.yyyy HH:mm:ss}", text);

        var pdf = _services.GetRequiredService<IPdfBuilder>();
        var stamped = pdf.Load(report).AddQr("0101", 3, 25, 665).AddPageNumbers().ToByteArray();
        var notice = pdf.Create().AddText("Уведомления\nАудитория - 0007", 14).ToByteArray();
        // An empty array sits between the two documents, and the page count below expects two
        // pages, so it must add none.
        var merged = pdf.MergePdf(new[] { stamped, Array.Empty<byte>(), notice });

        Assert.Contains("стр. 1", PdfText(stamped));
        var mergedText = PdfText(merged);
        Assert.Contains("Протокол 02", mergedText);
        Assert.Contains("Аудитория - 0007", mergedText);
        // PdfText keeps pdftotext's form feeds between pages, so the number of nonempty pieces is
        // the number of pages.
        Assert.Equal(2, mergedText.Split('\f', StringSplitOptions.RemoveEmptyEntries).Length);
    }

    [Fact]
    public void ReportModel_FillsOnlyTheReportInterfacesTheModelHas()
    {
        var factory = _services.GetRequiredService<IReportModelFactory>();
        var passport = new global::Reports.Application.Models.Passport { Result = "Годен" };

        // ReportModel implements no passport interface; this line only checks that setting a
        // passport and a working directory on it does not fail, and that IsEge follows the
        // station's exam type.
        var plain = factory.CreateModel<ReportModel>().Set("/work").Set(passport).GetModel();
        var withPassport = factory.CreateModel<PassportModel>().Set(passport).Set("/work")
            .Set(new ExamModule { SubjectCode = 27, SubjectName = "Информатика" }).GetModel();

        Assert.True(plain.IsEge);
        Assert.Equal("Годен", withPassport.Result);
        Assert.Equal("/work", withPassport.WorkingDirectory);
        // The numeric subject code arrives in the model as text.
        Assert.Equal("27", withPassport.SubjectCode);
    }

    [Fact]
    public async Task PrintProtocol_IsSavedUnderItsReportName_AndReadsBackWithTheStationExamAndPrintedKims()
    {
        var folder = Directory.CreateTempSubdirectory("journal-").FullName;
        var protocol = await _services.GetRequiredService<IPrintProtocolFactory>().CreateModel<PrintProtocol>();

        // The module's AuditoriumCode is 9, but the Auditorium object's code 7 is the one expected
        // in the file name and in AuditoryCode.
        await protocol.Set(new ExamModule { SubjectCode = 2, ExamDate = new DateTime(2025, 6, 3), AuditoriumCode = 9 })
            .Set(new Station { RegionCode = 5, StationCode = 123, ComputerNumber = 4 })
            .Set(new Auditorium { Code = 7 })
            .Set(EndExamReason.Success)
            .Set(new[] { new StationPrintEndPrintedKims { Name = "0000001", PagesCount = 12 } })
            .SetNoScanReason(2)
            .SaveToFileAsync(folder);

        var file = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Single();
        // The name joins the prefix, region 05, station 0123, the exam date, subject 02,
        // auditorium 0007 and computer 004.
        Assert.Equal("EGE_PRINTPROTOCOL_05_0123_20250603_02_0007_004.dat", Path.GetFileName(file));
        var journal = await _services.GetRequiredService<IBSerializer>().DeserializeAsync<PrintProtocol>(File.ReadAllBytes(file));
        Assert.Equal((5, 123, 7, EndExamReason.Success, ExamType.Ege, 2), (journal.RegionCode, journal.StationCode, journal.AuditoryCode, journal.Reason, journal.ExamType, journal.NoScanReason));
        Assert.Equal(("0000001", 12), (journal.Printed.Single().Name, journal.Printed.Single().PagesCount));
        // These values come from the EgeStation proxy's hash methods.
        Assert.Equal(("machine-hash", "machine-value"), (journal.ComputerUniqueHash, journal.ComputerUniqueValue));
        Directory.Delete(folder, true);
    }

    private static string PdfText(byte[] pdf)
    {
        var file = Path.GetTempFileName();
        File.WriteAllBytes(file, pdf);
        // The dash sends the text to standard output, and reading to the end before WaitForExit
        // keeps a full output pipe from blocking the child process.
        using var process = Process.Start(new ProcessStartInfo("pdftotext", [file, "-"]) { RedirectStandardOutput = true })!;
        var text = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        File.Delete(file);
        // Collapses runs of spaces and line breaks into single spaces and strips the spaces beside
        // form feeds, so a, line break, space, b, space, form feed, space, c becomes a b, form
        // feed, c.
        return string.Join(' ', text.Split([' ', '\n'], StringSplitOptions.RemoveEmptyEntries)).Replace(" \f", "\f").Replace("\f ", "\f");
    }

    /// <summary>
    /// Supplies a fixed HTML string as the template resource the report builder reads.
    /// </summary>
    private class Template(string html) : IStringResource
    {
        public Task<string> GetResourceAsync() => Task.FromResult(html);
    }

    /// <summary>
    /// Adds the passport and working-directory interfaces to ReportModel so the factory fills those
    /// properties.
    /// </summary>
    public class PassportModel : ReportModel, IPassportReportModel, IWorkingDirectoryReportModel
    {
        public string QualityDisplay { get; set; }
        public string Result { get; set; }
        public string Software { get; set; }
        public string TechSpecks { get; set; }
        public string QualityMelody { get; set; }
        public string QualitySpeak { get; set; }
        public string Noise { get; set; }
        public string Interop { get; set; }
        public string Volume { get; set; }
        public string BackGroundMelody { get; set; }
        public string SaveAnswers { get; set; }
        public string SaveAttachments { get; set; }
        public string WorkingDirectory { get; set; }
    }

    /// <summary>The station's configuration and computer identity, as far as reports read them.</summary>
    public class EgeStation : DispatchProxy
    {
        /// <summary>
        /// Any member not listed throws NotSupportedException with its name, so a report that reads
        /// a new configuration or computer member fails until a case is added here.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
        {
            "get_ExamType" => ExamType.Ege,
            "get_ReportPrefix" => "ege",
            "get_AppDisplayName" => "АРМ",
            "GetComputerInfoAsync" => Task.FromResult(new ComputerInfo()),
            "GetComputerUniqueHashAsync" => Task.FromResult("machine-hash"),
            "GetComputerUniqueHashValueAsync" => Task.FromResult("machine-value"),
            _ => throw new NotSupportedException(method.Name)
        };
    }
}

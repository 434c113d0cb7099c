/*
 * Contracts for stamping DBO2 blanks: every Add method of IBlankPackageBuilder returns the builder
 * type so calls chain, Build returns the PDF bytes, and MergePdf joins several pages into one. The
 * template sources return bytes per blank kind; the main source also takes an approbation flag.
 */
using Kim.Common.Infrastructure.Enums.Common;
using PrintDbo.Domain.Shared.Models;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;

namespace PrintDbo.Domain.Shared.Services;

/// <summary>
/// Stamps one DBO2 blank: set the template, number, station, exam type and subject, then Build.
/// </summary>
public interface IBlankPackageBuilder
{
    IBlankPackageBuilder AddStationInfo(StationInfo stationInfo);
    IBlankPackageBuilder AddNumber(string number);
    IBlankPackageBuilder AddExamType(ExamType examType);
    IBlankPackageBuilder AddSubject(Subject? subject);
    IBlankPackageBuilder AddTemplate(byte[] template);
    byte[] Build();
    byte[] MergePdf(IEnumerable<byte[]> pdfPages);
}

public interface ITestBlankPackageBuilder { }

public interface IBlankTemplateSource
{
    Task<byte[]> GetTemplateAsync(BlankKind blankKind, bool isApprobation);
}

public interface ITestBlankTemplateSource
{
    Task<byte[]> GetTemplateAsync(BlankKind blankKind);
}

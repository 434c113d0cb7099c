/*
 * Contracts for printing KIMs: a reader keeps KIM packages in memory per exam module and returns
 * one KIM as a KimStructure, and IKimBuilder turns such a structure with ExamInfo into a KimPdf.
 * IDemoKimBuilder returns itself from its async metadata read and its structure setup, so these
 * chain before Build. The other interfaces build single pages from byte-array templates, supply
 * those templates, or build a protocol QR string.
 */
using FullPackage.Domain.Shared.Models;
using Kim.Common.Infrastructure.Enums;
using Print.Domain.Shared.Models;
using Scheduler.Core.Enums;

namespace Print.Domain.Shared.Services;

public interface IKimReader
{
    bool IsKimLoaded(int examModuleId);
    void LoadKimsToMemory(IEnumerable<KimPackage> kimPackages, int systemIdentity, int examModuleId);
    /// <summary>
    /// Reader state is keyed by examModuleId alone: IsKimLoaded and ClearKimsFromMemory take
    /// nothing else.
    /// </summary>
    KimStructure ReadKim(string kimNumber, int examModuleId, BlankSetType blankSetType);
    void ClearKimsFromMemory(int examModuleId);
}

public interface IKimBuilder
{
    KimPdf Build(KimStructure kimStructure, ExamInfo examInfo);
}

public interface IDemoKimBuilder
{
    Task<IDemoKimBuilder> ReadKimMetadata(ExamInfo examInfo);
    IDemoKimBuilder ConfigureKimStructure();
    KimPdf Build();
}

/// <summary>
/// Load a template, optionally add text, then Build stamps the blank.
/// </summary>
public interface IBlankBuilder
{
    IBlankBuilder Load(byte[] template);
    IBlankBuilder AddText(string message, float x, float y, bool isRotate90 = false, float fontSize = 32);
    byte[] Build(ExamInfo examInfo, KimBlank kimBlank, bool includeTestInfo = false);
}

/// <summary>
/// Markers with no members, one per blank kind, each only an IBlankBuilder.
/// </summary>
public interface IBlankTestBuilder : IBlankBuilder { }
public interface IBlankRegBuilder : IBlankBuilder { }
public interface IBlank1Builder : IBlankBuilder { }
public interface IBlank2Sh1Builder : IBlankBuilder { }
public interface IBlank2Sh2Builder : IBlankBuilder { }

public interface IMainPageKimBuilder
{
    byte[] Build(int? order, string kimNumber, byte[] template);
}

public interface ICheckPageKimBuilder
{
    byte[] Build(int? order, string kimNumber, string brNumber, byte[] template);
}

public interface IDemoBlankTemplateSource
{
    byte[] GetTemplate(int subjectCode, BlankBarcodeType blankType);
}

public interface IDemoKimTemplateSource
{
    byte[] GetTemplate(int subjectCode);
    byte[] GetCheckTemplate();
}

public interface IDemoKimMetadataReader
{
    Task<byte[]> ReadMetadataStream(int subjectCode);
}

public interface ICheckRangePageSource
{
    Task<byte[]> GetTemplateAsync();
}

public interface IProtocolQrBuilder
{
    string Build(string formCode);
}

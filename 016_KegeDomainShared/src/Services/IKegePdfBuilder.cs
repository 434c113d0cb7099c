/*
 * Extends IPdfBuilder with a cover document built from a dictionary of KegePackage entries and
 * returned as bytes.
 */
using Kege.Application.Contracts.Models.Export.CoverDocs;
using Shared.Domain.Contracts.Pdf;

namespace Kege.Domain.Shared.Services;

public interface IKegePdfBuilder:IPdfBuilder
{
    byte[] GenerateCoverDoc(Dictionary<string, KegePackage> collection);
}

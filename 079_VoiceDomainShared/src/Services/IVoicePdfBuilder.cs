/*
 * PDF builder that can also render a cover document from VoicePackage values keyed by string.
 */
using Shared.Domain.Contracts.Pdf;
using Voice.Domain.Shared.Models;

namespace Voice.Domain.Shared.Services;

public interface IVoicePdfBuilder : IPdfBuilder
{
    byte[] GenerateCoverDoc(Dictionary<string, VoicePackage> collection);
}

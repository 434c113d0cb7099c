/*
 * Contract for loading key exchange metadata from a path or bytes, checking that metadata against
 * an exam, and getting the keys and key exchanges that apply to the exam.
 */
using Kim.Crypto.Infrastructure.KeyExchangeItems.KeyExchangeEntities;
using SymmetricKeys.Domain.Shared.Models;

namespace SymmetricKeys.Domain.Shared.Services;

public interface ISymmetricKeyService
{
    Task<KeyExchangeMetadata> LoadAsync(string fileName);
    Task<KeyExchangeMetadata> LoadAsync(byte[] fileData);
    Task<List<SymmetricKey>> GetExamKeyAsync(ExamInfo examInfo, KeyExchangeMetadata keyMetadata);
    List<SymmetricKeyCheckResultItem> CheckKeyMetadata(ExamInfo exam, KeyExchangeMetadata keyMetadata);
    string GetInvalidKeyExceptionMsg();
    Task<KeyExchange[]> GetKeyExchanges(ExamInfo exam, byte[] key);
    Task<KeyExchange[]> DeserializeKeyExchanges(byte[] bytes);
}

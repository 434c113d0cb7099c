/*
 * Reads a serialized key exchange file, checks it against an exam and splits it into per-computer
 * keys. LoadAsync turns a path or raw bytes into KeyExchangeMetadata, which the check and split
 * methods then take as input. CheckKeyMetadata collects validator messages and maps them into
 * result items, while GetExamKeyAsync groups matching exchanges and serializes each group.
 */
using AutoMapper;
using Kim.Crypto.Infrastructure.KeyExchangeItems.KeyExchangeEntities;
using Kim.Serializer.Serializer;
using Microsoft.Extensions.Logging;
using SymmetricKeys.Domain.Shared.Models;
using SymmetricKeys.Domain.Shared.Services;
using Kim.ValidationMessage;

namespace SymmetricKeys.Domain.Services;

internal class SymmetricKeyService : ISymmetricKeyService
{
    private readonly ILogger<SymmetricKeyService> _logger;
    private readonly IMapper _mapper;
    private readonly IBSerializer _serializer;
    public SymmetricKeyService(IBSerializer serializer,
        IMapper mapper,
        ILogger<SymmetricKeyService> logger)
    {
        _serializer = serializer;
        _mapper = mapper;
        _logger = logger;
    }
    public async Task<KeyExchangeMetadata> LoadAsync(string fileName)
    {
        var bytes = await File.ReadAllBytesAsync(fileName);

        return await LoadAsync(bytes);
    }
    /// <summary>
    /// Every failure leaves as InvalidOperationException carrying the text of message 101, with the
    /// original exception discarded; this covers empty input, a null result, a null array and
    /// serializer exceptions.
    /// </summary>
    public async Task<KeyExchangeMetadata> LoadAsync(byte[] fileData)
    {
        try
        {
            if (fileData.Length == 0)
            {
                _logger.LogError("Key file is empty");
                // Thrown only to reach the catch below, which replaces it.
                throw new Exception();
            }

            var keyMetadata = await _serializer.DeserializeAsync<KeyExchangeMetadata>(fileData);
            if (keyMetadata == null)
            {
                throw new Exception();
            }

            return keyMetadata;
        }
        catch
        {
            throw new InvalidOperationException(KimValidatorMessage.GetByCode(101).ToString());
        }
    }
    public async Task<List<SymmetricKey>> GetExamKeyAsync(ExamInfo examInfo, KeyExchangeMetadata keyMetadata)
    {
        // Keeps exchanges for the exam's subject. The hash filter runs only when required, and the
        // auditorium filter is skipped for reserve exams or when not required. Survivors are
        // grouped by hash and auditorium pair: two exchanges with hash A in auditorium 101 and one
        // with hash B in 102 give two groups, hence two keys. Participant count comes from the
        // first auditorium info matching both auditorium and subject.
        var groupedByAuditorium = keyMetadata.KeyExchanges
                            .Where(k => k.SubjectCode == examInfo.SubjectCode)
                            .Where(k => !examInfo.NeedToCheckUniqueComputerHash
                                        || String.Equals(k.ComputerUniqueHash,
                                            examInfo.ComputerUniqueHash,
                                            StringComparison.CurrentCultureIgnoreCase))
                            .Where(k => examInfo.IsReserve
                                        || !examInfo.NeedToCheckAuditoriumCode
                                        || examInfo.AuditoriumCode == k.AuditoryCode)
                            .GroupBy(i => new { i.ComputerUniqueHash, i.AuditoryCode }, i => new { i })
                            .Select(g => new
                            {
                                g.Key.AuditoryCode,
                                g.Key.ComputerUniqueHash,

                                ParticipantCount = keyMetadata.AuditoiesInfo
                                                        .Where(x => x.AuditoryCode == g.Key.AuditoryCode
                                                                && x.SubjectCode == examInfo.SubjectCode)
                                                        .FirstOrDefault()
                                                        ?.ParticipantCount,

                                KeyExchanges = g.Select(i => i.i).ToArray()
                            }).ToList();

        var result = new List<SymmetricKey>();

        foreach (var item in groupedByAuditorium)
        {
            var data = await _serializer.SerializeAsync(item.KeyExchanges);

            // A group with no matching auditorium info gets a participant count of 0.
            result.Add(new SymmetricKey
            {
                ComputerUniqueHash = item.ComputerUniqueHash,
                AuditoriumCode = item.AuditoryCode,
                ParticipantCount = item.ParticipantCount ?? 0,
                Data = data
            });
        }

        return result;
    }
    public List<SymmetricKeyCheckResultItem> CheckKeyMetadata(ExamInfo exam, KeyExchangeMetadata keyMetadata)
    {
        var messages = new List<KimValidatorMessage>();

        // The date, region and station checks all run, so messages 103, 104 and 105 can come back
        // together.
        if (keyMetadata.ExamDate != exam.ExamDate)
        {
            messages.Add(KimValidatorMessage.GetByCode(103));
        }

        if (keyMetadata.RegionCode != exam.RegionCode)
        {
            messages.Add(KimValidatorMessage.GetByCode(104));
        }

        if (keyMetadata.StationCode != exam.StationCode)
        {
            messages.Add(KimValidatorMessage.GetByCode(105));
        }

        // Any header mismatch ends the check here, skipping the subject and computer checks.
        if (messages.Any())
        {
            return _mapper.Map<List<SymmetricKeyCheckResultItem>>(messages);
        }

        var keyExchanges = keyMetadata.KeyExchanges.Where(ke => ke.SubjectCode == exam.SubjectCode)
                                                    .ToList();

        // At most one of 106 and 108 is added: 106 when no exchange for the subject has this
        // computer's hash, otherwise 108 when a non-reserve exam finds none pairing that hash with
        // its auditorium. Without the hash check the auditorium is never checked, and 111 is added
        // only if subject checking is on and the subject has no exchanges.
        if (exam.NeedToCheckUniqueComputerHash)
        {
            if (!keyExchanges.Any(ke => ke.SubjectCode == exam.SubjectCode
                                && string.Equals(ke.ComputerUniqueHash, exam.ComputerUniqueHash, StringComparison.InvariantCultureIgnoreCase)))
            {
                messages.Add(KimValidatorMessage.GetByCode(106));
            }
            else if (!exam.IsReserve
                && !keyExchanges.Any(ke => ke.SubjectCode == exam.SubjectCode
                                    && ke.AuditoryCode == exam.AuditoriumCode
                                    && string.Equals(ke.ComputerUniqueHash, exam.ComputerUniqueHash, StringComparison.InvariantCultureIgnoreCase)))
            {
                messages.Add(KimValidatorMessage.GetByCode(108));
            }
        }
        else if (exam.NeedToCheckSubjectCode
            && !keyExchanges.Any())
        {
            messages.Add(KimValidatorMessage.GetByCode(111));
        }

        // An empty list means the metadata passed every enabled check.
        return _mapper.Map<List<SymmetricKeyCheckResultItem>>(messages);
    }

    /// <summary>
    /// Only returns the text of message 110; throwing is left to the caller.
    /// </summary>
    public string GetInvalidKeyExceptionMsg()
    {
        return KimValidatorMessage.GetByCode(110).ToString();
    }

    public async Task<KeyExchange[]> GetKeyExchanges(ExamInfo exam, byte[] key)
    {
        var keyMetadata = await LoadAsync(key);

        // A header mismatch yields an empty array here rather than messages.
        if (keyMetadata.ExamDate != exam.ExamDate
            || keyMetadata.RegionCode != exam.RegionCode
            || keyMetadata.StationCode != exam.StationCode)
        {
            return [];
        }

        // Here the hash compare is case-sensitive and the auditorium must match even for reserve
        // exams.
        return keyMetadata.KeyExchanges.Where(ke => ke.SubjectCode == exam.SubjectCode)
                                .Where(ke => ke.AuditoryCode == exam.AuditoriumCode)
                                .Where(x => x.ComputerUniqueHash == exam.ComputerUniqueHash)
                                .ToArray();
    }

    /// <summary>
    /// Reads bytes holding a KeyExchange array, the form GetExamKeyAsync stores in each key's Data.
    /// </summary>
    public async Task<KeyExchange[]> DeserializeKeyExchanges(byte[] bytes)
    {
        return await _serializer.DeserializeAsync<KeyExchange[]>(bytes);
    }
}

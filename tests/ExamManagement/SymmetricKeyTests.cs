/*
 * Checks the symmetric key of an exam module. The tests cover activation with the loaded token,
 * the key's stored details, and deactivation and deletion. They also cover the numbered errors
 * returned when a key does not fit the module, and refusal when the saved token certificate does
 * not match. ExamStation.ActivatedModuleAsync prepares a module whose key is already active, with
 * one auditorium, 15 participants and KIM number 0000001.
 */
using Crypto.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Kim.Crypto.Infrastructure;
using Microsoft.Extensions.Caching.Memory;
using ISymmetricKeyService = SymmetricKeys.Application.Contracts.Services.ISymmetricKeyService;

namespace Tests.ExamManagement;

public class SymmetricKeyTests
{
    [Fact]
    public async Task ActivateKey_ImportsTheSessionKeyOfTheLoadedToken()
    {
        using var station = new ExamStation();
        var id = await station.ActivatedModuleAsync();
        var keys = station.Get<ISymmetricKeyService>();

        Assert.True(keys.IsKeyActivated(id));
        // Activation put the systemIdentity_{id} entry into the memory cache.
        Assert.True(station.Get<IMemoryCache>().TryGetValue($"systemIdentity_{id}", out int _));
        var key = await keys.GetSymmetricKeyAsync(id);
        // 15 is the participant count that ExamStation.WriteKeyAsync writes for the auditorium.
        Assert.Equal(15, key.ParticipantCount);
        Assert.StartsWith("key_", (await keys.GetSymmetricKeyInfoAsync(id)).FileName);
        Assert.Equal(15, Assert.Single(await keys.GetKeyAuditoriumsAsync(id)).ParticipantCount);
        // KIM numbers are looked up by the key's own id, not by the module id.
        Assert.Equal(["0000001"], await keys.GetKimNumbersAsync(key.Id));
        Assert.True(await keys.HasFreeNumbers(id));
        Assert.True((await keys.ValidateStoredKeyAsync(id)).Success);

        keys.DeactivateKey(id);
        Assert.False(keys.IsKeyActivated(id));
        // After the key is deleted, activation is refused with the message that no key is loaded.
        await keys.DeleteSymmetricKeyAsync(id);
        Assert.Null(await keys.GetSymmetricKeyAsync(id));
        var missing = await Assert.ThrowsAsync<InvalidOperationException>(() => keys.ActivateKeyAsync(id));
        Assert.Equal("Ключ доступа к ЭМ не загружен.", missing.Message);
    }

    [Fact]
    public async Task SaveSymmetricKey_ReportsTheChecksTheKeyFails()
    {
        using var station = new ExamStation();
        await station.SaveStationAsync();
        var id = await station.CreateModuleAsync(station.WritePackage(1));
        var keys = station.Get<ISymmetricKeyService>();
        var token = station.LoadToken();
        var writer = new GostCryptoService();
        var keyId = writer.ExportSessionKey(token).SystemIdentity;

        // No auditorium is set on the module yet, so the key is refused with that one error.
        var noAuditorium = await keys.SaveSymmetricKeyAsync(id, await station.WriteKeyAsync(writer, keyId, 1, token));
        Assert.Equal(["Не задан код аудитории."], noAuditorium.Errors);

        await station.Get<IAuditoriumService>().UpdateSingleAuditoriumAsync(new() { ExamModuleId = id, Code = ExamStation.Auditorium });
        // The key is written for station 4321 rather than 1234, which gives error 105.
        var otherStation = await keys.SaveSymmetricKeyAsync(id, await station.WriteKeyAsync(writer, keyId, 1, token, station: 4321));
        Assert.False(otherStation.Success);
        Assert.StartsWith("105:", Assert.Single(otherStation.Errors));
        // The key is for subject 2 while the module is subject 1, which gives error 106.
        var otherSubject = await keys.SaveSymmetricKeyAsync(id, await station.WriteKeyAsync(writer, keyId, 2, token));
        Assert.StartsWith("106:", Assert.Single(otherSubject.Errors));

        var garbage = Path.Combine(station.Dir, "garbage.key");
        await File.WriteAllBytesAsync(garbage, [1, 2, 3]);
        // Unreadable bytes give error 101, and after all these refusals no key is stored.
        Assert.StartsWith("101:", Assert.Single((await keys.SaveSymmetricKeyAsync(id, garbage)).Errors));
        Assert.Null(await keys.GetSymmetricKeyAsync(id));
    }

    [Fact]
    public async Task ActivateKey_RefusesATokenTheKeyIsNotFor()
    {
        using var station = new ExamStation();
        var id = await station.ActivatedModuleAsync();
        // Replacing the saved token certificate with serial "00" means it no longer matches the
        // token the key was written for; deactivating first makes ActivateKeyAsync run the check
        // again.
        await station.Get<ITokenCertificateService>().SaveTokenCertificateAsync(id, new TokenCertificate { SerialNumber = "00" });
        var keys = station.Get<ISymmetricKeyService>();
        keys.DeactivateKey(id);

        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => keys.ActivateKeyAsync(id));
        // The refusal carries error 201, and the key stays inactive.
        Assert.StartsWith("201:", error.Message);
        Assert.False(keys.IsKeyActivated(id));
    }
}

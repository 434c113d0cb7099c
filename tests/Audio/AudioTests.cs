/*
 * Builds listening material for an exam package and tests the audio checklist rule on an
 * ExamStation configured by ConfigureAudioEge. Material writes a KIM holding one recording,
 * encrypts it under the given key id and wraps the result as a crypto KIM file. The test saves the
 * station, creates a module from the package that WritePackage gives for Listening, builds its
 * checklist, then asks the audio checker before and after a device is saved.
 */
using Audio.Application.Contracts.Models;
using Audio.Application.Contracts.Services;
using Audio.Application.Ege;
using ExamManagement.Application.Contracts.Services;
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;
using Kim.Entities.Entity;
using Kim.Entities.Packages;
using Kim.Integrations.KimInterface;
using Tests.ExamManagement;

namespace Tests.Audio;

/// <summary>The listening material of an exam package (AudioApi's program tests use it) and the audio device's checklist rule.</summary>
public class AudioTests
{
    internal const int Listening = 9;
    internal static readonly byte[] Ogg = "OggS listening"u8.ToArray();

    private static ExamStation Station() => new((s, c) => s.ConfigureAudioEge(c));

    /// <summary>A listening package: one KIM with its recording, encrypted for the exam's session key.</summary>
    internal static IEnumerable<(PackageType, Guid, int, List<PackageKim>)> Material(Kim.Crypto.Infrastructure.GostCryptoService writer, int keyId)
    {
        var kim = new KimCreator().WriteKim(new VoiceKimItem { VoiceKimWav = [new VoiceKimWav { Name = "listening.ogg", Data = Ogg }] });
        // The package carries this encrypted wrapper, not the plain KIM, so a reader needs the key
        // behind keyId to reach the recording.
        var file = new CryptoKimCreator().WriteCryptoKim(new CryptoKim { EncryptedKim = writer.Encrypt(kim, true, keyId) });
        // One tuple: the Listening type, a Guid new on each call so no two calls share an id, the
        // number 1, and one file named kim.bin.
        return [(PackageType.Listening, Guid.NewGuid(), 1, [new PackageKim { FileName = "kim.bin", Kim = file }])];
    }

    [Fact]
    public async Task AudioChecker_CompletesTheChecklistItemOnceADeviceIsSaved()
    {
        using var station = Station();
        await station.SaveStationAsync();
        var id = await station.CreateModuleAsync(station.WritePackage(Listening));
        await station.Get<IChecklistService>().CreateCheckListAsync(id);
        var checker = station.Get<IAudioChecker>();

        // With no device saved the item must still be open, so a checker that always answers true
        // fails here.
        Assert.False(await checker.CompletedAsync(id));
        await station.Get<ITestAudioService>().SaveDeviceAsync(new AudioDevice { Name = "Speakers", SysName = "hw:0", Volume = 0.5 });
        Assert.True(await checker.CompletedAsync(id));
    }
}

using Audio.Application.Contracts.Enums;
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
using ISymmetricKeyService = SymmetricKeys.Application.Contracts.Services.ISymmetricKeyService;

namespace Tests.Audio;

/// <summary>AudioApi's jobs: the listening KIM of an activated exam module, playback events, test audio and device.</summary>
public class AudioTests
{
    private const int Listening = 9;
    private static readonly byte[] Ogg = "OggS listening"u8.ToArray();

    private static ExamStation Station() => new((s, c) => s.ConfigureAudioEge(c));

    /// <summary>A listening package: one KIM with its recording, encrypted for the exam's session key.</summary>
    private static IEnumerable<(PackageType, Guid, int, List<PackageKim>)> Material(Kim.Crypto.Infrastructure.GostCryptoService writer, int keyId)
    {
        var kim = new KimCreator().WriteKim(new VoiceKimItem { VoiceKimWav = [new VoiceKimWav { Name = "listening.ogg", Data = Ogg }] });
        var file = new CryptoKimCreator().WriteCryptoKim(new CryptoKim { EncryptedKim = writer.Encrypt(kim, true, keyId) });
        return [(PackageType.Listening, Guid.NewGuid(), 1, [new PackageKim { FileName = "kim.bin", Kim = file }])];
    }

    [Fact]
    public async Task ListeningKim_IsLoadedReadAndUnloaded()
    {
        using var station = Station();
        var id = await station.ActivatedModuleAsync(Listening, Material);
        var audio = station.Get<IAudioService>();

        Assert.True(await audio.IsListeningAllowedAsync(id));
        Assert.False(await audio.IsListeningAllowedAsync(id + 100));
        await audio.LoadAudioKimAsync(id);
        var ogg = await audio.GetAudioAsync(id);
        Assert.Equal("listening.ogg", ogg.Name);
        Assert.Equal(Ogg, ogg.File);

        audio.UnloadAudioKim(id);
        Assert.Equal("КИМ не загружен.", (await Assert.ThrowsAsync<InvalidOperationException>(() => audio.GetAudioAsync(id))).Message);
        station.Get<ISymmetricKeyService>().DeactivateKey(id);
        Assert.Equal("Ключ доступа к ЭМ не активирован.", (await Assert.ThrowsAsync<InvalidOperationException>(() => audio.LoadAudioKimAsync(id))).Message);
    }

    [Fact]
    public async Task LoadAudioKim_NeedsAPackageWithListeningMaterial()
    {
        using var station = Station();
        var id = await station.ActivatedModuleAsync(Listening);
        var audio = station.Get<IAudioService>();

        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => audio.LoadAudioKimAsync(id));
        Assert.Equal("В интернет-пакете отсутствуют данные по аудированию.", error.Message);
        error = await Assert.ThrowsAsync<InvalidOperationException>(() => audio.LoadAudioKimAsync(id + 100));
        Assert.Equal("Интернет-пакет не загружен", error.Message);
    }

    [Fact]
    public async Task PlaybackEvents_KeepFirstLastAndStopTimes()
    {
        using var station = Station();
        await station.SaveStationAsync();
        var id = await station.CreateModuleAsync(station.WritePackage(Listening));
        var audio = station.Get<IAudioService>();

        await audio.RegisterPlaybackEventAsync(new PlaybackEventArgs { ExamModuleId = id, FileName = "a.ogg", Events = PlaybackEvents.Playback });
        var first = await audio.GetPlaybackInfoAsync(id);
        Assert.NotNull(first.FirstPlaybackTime);
        Assert.Null(first.LastPlaybackTime);

        await audio.RegisterPlaybackEventAsync(new PlaybackEventArgs { ExamModuleId = id, FileName = "a.ogg", Events = PlaybackEvents.Playback });
        await audio.RegisterPlaybackEventAsync(new PlaybackEventArgs { ExamModuleId = id, FileName = "a.ogg", Events = PlaybackEvents.Stop });
        var info = await audio.GetPlaybackInfoAsync(id);
        Assert.Equal((first.FirstPlaybackTime, "a.ogg"), (info.FirstPlaybackTime, info.FileName));
        Assert.NotNull(info.LastPlaybackTime);
        Assert.NotNull(info.StopPlaybackTime);
    }

    [Fact]
    public async Task TestAudio_GivesTheOggAndKeepsTheDeviceTheChecklistAsksFor()
    {
        using var station = Station();
        await station.SaveStationAsync();
        var id = await station.CreateModuleAsync(station.WritePackage(Listening));
        await station.Get<IChecklistService>().CreateCheckListAsync(id);
        var test = station.Get<ITestAudioService>();
        var checker = station.Get<IAudioChecker>();

        var ogg = await test.GetAudioAsync();
        Assert.Equal("OggS", System.Text.Encoding.ASCII.GetString(ogg.File, 0, 4));
        Assert.Equal(ogg.SubjectCode, await test.GetOggInfoAsync());
        Assert.Null(await test.GetAudioDeviceAsync());
        Assert.False(await checker.CompletedAsync(id));

        await test.SaveDeviceAsync(new AudioDevice { Name = "Speakers", SysName = "hw:0", Volume = 0.5 });
        var device = await test.GetAudioDeviceAsync();
        Assert.Equal(("Speakers", "hw:0", 0.5), (device.Name, device.SysName, device.Volume));
        Assert.True(await checker.CompletedAsync(id));
    }
}

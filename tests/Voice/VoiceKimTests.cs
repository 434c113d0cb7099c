using ExamManagement.Application.Contracts.Services;
using Voice.Application.Contracts.Enums;
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Services;
using Voice.Application.Contracts.Services.Preparation;
using InstructionTheme = Voice.Domain.Shared.Enums.InstructionTheme;
using ISymmetricKeyService = SymmetricKeys.Application.Contracts.Services.ISymmetricKeyService;
using static Tests.Voice.VoiceStation;

namespace Tests.Voice;

/// <summary>VoiceApi's KIM jobs: the session, the participant's KIM and settings, the recordings, the tech KIM and the materials.</summary>
public class VoiceKimTests
{
    private static bool IsOgg(byte[] data) => data.AsSpan(0, 4).SequenceEqual("OggS"u8);

    [Fact]
    public async Task KimSession_FindsAndReadsTheParticipantKimUntilUnloaded()
    {
        using var voice = new VoiceStation();
        var id = await voice.LoadedModuleAsync();
        var kims = voice.Get<IVoiceKimService>();

        Assert.True(kims.IsKimLoaded(id));
        var info = await kims.FindKimAsync(id, RegNumber);
        Assert.Equal((RegNumber, KimNumber, 1), (info.RegNumber, info.KimNumber, info.Variant));
        Assert.True(kims.HasWav(id, RegNumber));
        var item = kims.ReadKimStructure(id, KimNumber).Tasks.Single().TaskItems.Single();
        Assert.Equal(("task1.ogg", 60), (item.WavName, item.Answers.Single().AnswerDuration));
        Assert.Equal(Pdf, kims.GetKimPdf(id, KimNumber).Data);
        Assert.Equal(TaskAudio, kims.GetKimAudio(id, KimNumber, 1, "task1.ogg").Data);
        Assert.Equal("Task", (await kims.GetTextResourceAsync(id, KimNumber)).Task.TaskNo);

        kims.UnloadInternetPackage(id);
        Assert.False(kims.IsKimLoaded(id));
        Assert.Null(kims.GetKimPdf(id, KimNumber));
    }

    [Fact]
    public async Task FindKim_RefusesWrongAndUnknownNumbersAndAStartedExam()
    {
        using var voice = new VoiceStation();
        var id = await voice.LoadedModuleAsync();
        var kims = voice.Get<IVoiceKimService>();

        var wrong = await Assert.ThrowsAsync<InvalidOperationException>(() => kims.FindKimAsync(id, "2500000000004"));
        Assert.StartsWith("Введён некорректный номер бланка регистрации", wrong.Message);
        var unknown = await Assert.ThrowsAsync<InvalidOperationException>(() => kims.FindKimAsync(id, "2500014000006"));
        Assert.StartsWith("Введённый номер бланка регистрации не найден", unknown.Message);
        await kims.FindKimAsync(id, RegNumber);
        await kims.SetBeginExamDateTimeAsync(id, KimNumber);
        var started = await Assert.ThrowsAsync<InvalidOperationException>(() => kims.FindKimAsync(id, RegNumber));
        Assert.Equal($"По БР №{RegNumber} экзамен уже был завершен", started.Message);
        Assert.Throws<InvalidOperationException>(() => kims.ReadKimStructure(id, "0000009"));

        kims.UnloadInternetPackage(id);
        voice.Get<ISymmetricKeyService>().DeactivateKey(id);
        var notActivated = await Assert.ThrowsAsync<InvalidOperationException>(() => kims.LoadInternetPackageAsync(id));
        Assert.Equal("Ключ доступа к ЭМ не активирован.", notActivated.Message);
    }

    [Fact]
    public async Task Settings_AreKeptForTheParticipantKim()
    {
        using var voice = new VoiceStation();
        var id = await voice.LoadedModuleAsync();
        var kims = voice.Get<IVoiceKimService>();
        await kims.FindKimAsync(id, RegNumber);

        await kims.SetSpeakerVolumeAsync(id, KimNumber, 0.8f);
        await kims.SetBackgroundMelodySettingsAsync(id, KimNumber, new BackgroundMelodySettings { FileName = "Melody1.ogg", Volume = 0.2f });
        Assert.Equal(0.8f, await kims.GetSpeakerVolumeAsync(id, KimNumber));
        var melody = await kims.GetBackgroundMelodySettingsAsync(id, KimNumber);
        Assert.Equal(("Melody1.ogg", 0.2f), (melody.FileName, melody.Volume));
        Assert.Equal(0.3f, await kims.GetSpeakerVolumeAsync(id, "0000009"));
        Assert.Null((await kims.GetBackgroundMelodySettingsAsync(id, "0000009")).FileName);
    }

    [Fact]
    public async Task Record_IsSavedWithItsOggReplacedPerTaskAndCleared()
    {
        using var voice = new VoiceStation();
        var id = await voice.LoadedModuleAsync();
        var kims = voice.Get<IVoiceKimService>();
        await kims.FindKimAsync(id, RegNumber);

        await kims.SaveRecordAsync(id, KimNumber, Record(0, Webm(), RecordType.KimNumber));
        await kims.SaveRecordAsync(id, KimNumber, Record(1, Webm()));
        await kims.SaveRecordAsync(id, KimNumber, Record(1, Webm(660)));
        var answer = Assert.Single(await kims.GetRecordsAsync(id, KimNumber, true));
        var ogg = await kims.GetRecordAsync(answer.Id);
        Assert.Equal($"{KimNumber}_1.ogg", ogg.Name);
        Assert.True(IsOgg(ogg.Data));
        Assert.Equal(0, (await kims.GetKimNumberRecordInfoAsync(id, KimNumber)).TaskNumber);
        Assert.True(IsOgg((await kims.GetKimNumberAsync(id, KimNumber)).Data));

        var broken = await Assert.ThrowsAsync<InvalidOperationException>(() => kims.SaveRecordAsync(id, KimNumber, Record(2, [1, 2, 3])));
        Assert.Equal($"Произошла ошибка при сохранении записи номера номера КИМ {KimNumber}", broken.Message);
        Assert.Single(await kims.GetRecordsAsync(id, KimNumber, true));

        await kims.ClearExamDataAsync(id);
        Assert.Empty(await kims.GetRecordsAsync(id, KimNumber));
    }

    [Fact]
    public async Task RecordChunks_AreJoinedByIndexAndConvertedOnRequest()
    {
        using var voice = new VoiceStation();
        var id = await voice.LoadedModuleAsync();
        var kims = voice.Get<IVoiceKimService>();
        await kims.FindKimAsync(id, RegNumber);
        var webm = Webm();
        VoiceRecord Chunk(int task, int index, byte[] data, string fileName = null)
        {
            var chunk = Record(task, data);
            (chunk.ChunkIndex, chunk.FileName) = (index, fileName ?? chunk.FileName);
            return chunk;
        }

        await kims.SaveRecordChunkAsync(id, KimNumber, false, Chunk(1, 1, webm[1000..]));
        await kims.SaveRecordChunkAsync(id, KimNumber, true, Chunk(1, 0, webm[..1000]));
        var record = Assert.Single(await kims.GetRecordsAsync(id, KimNumber));
        await kims.ConvertAndSaveToOggAsync(record.Id);
        Assert.True(IsOgg((await kims.GetRecordAsync(record.Id)).Data));

        await kims.SaveRecordChunkAsync(id, KimNumber, false, Chunk(2, 0, webm));
        var lost = await Assert.ThrowsAsync<InvalidOperationException>(() => kims.SaveRecordChunkAsync(id, KimNumber, true, Chunk(2, 2, webm)));
        Assert.StartsWith("Ошибка целостности записи чанков", lost.Message);
        await Assert.ThrowsAsync<InvalidOperationException>(() => kims.SaveRecordChunkAsync(id, KimNumber, true, Chunk(3, 0, webm, "../x")));
        var missing = await Assert.ThrowsAsync<Exception>(() => kims.ConvertAndSaveToOggAsync(Guid.NewGuid()));
        Assert.Equal("Database Error: Исходный WebM файл не найден", missing.Message);
        Assert.Single(await kims.GetRecordsAsync(id, KimNumber));
    }

    [Fact]
    public async Task TechKim_IsTheStationsOwnAndItsRecordsCompleteThePassportItem()
    {
        using var voice = new VoiceStation();
        var id = await voice.Exam.ActivatedModuleAsync(Subject);
        await voice.Get<IChecklistService>().CreateCheckListAsync(id);
        var kims = voice.Get<IVoiceKimService>();
        var checker = voice.Get<IVoiceTechKimChecker>();

        Assert.Equal("tech_kim", (await kims.AddOrGetTechKimAsync(id)).KimNumber);
        Assert.Equal("task1.ogg", kims.ReadKimStructure(id, "tech_kim").Tasks.Single().TaskItems.Single().WavName);
        Assert.True(IsOgg(kims.GetKimAudio(id, "tech_kim", 1, "task1.ogg").Data));
        Assert.Equal("Задание", (await kims.GetTextResourceAsync(id, "tech_kim")).Task.TaskNo);
        Assert.False(await checker.CompletedAsync(id));
        await kims.SaveRecordAsync(id, "tech_kim", Record(1, Webm()));
        Assert.True(await checker.CompletedAsync(id));

        var passport = voice.Get<IVoiceTechKimService>();
        await passport.SaveAsync(new VoiceTechKim { Id = id, Noise = "нет" });
        Assert.Equal("нет", (await passport.GetAsync(id)).Noise);
        await passport.RemoveAsync(id);
        Assert.Null(await passport.GetAsync(id));
    }

    [Fact]
    public async Task Materials_MelodyInstructionTestVoiceAndSoundAccompaniment()
    {
        using var voice = new VoiceStation();
        var melodies = voice.Get<IBackgroundMelodyService>();
        var melody = Assert.Single(melodies.GetBackgroundMelodyListAsync());
        Assert.True(IsOgg((await melodies.GetBackgroundMelodyAsync(melody)).Data));
        Assert.True(IsOgg((await voice.Get<ITestVoiceService>().GetAsync()).Data));

        var instructions = voice.Get<IInstructionService>();
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(await instructions.GetInstructionAsync(Subject, false, InstructionTheme.Default)));
        Assert.Null(await instructions.GetInstructionAsync(Subject, true, InstructionTheme.Dark));
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => instructions.GetInstructionAsync(Subject, false, (InstructionTheme)9));

        var kims = voice.Get<IVoiceKimService>();
        Assert.Equal("en.start.ogg", (await kims.GetSoundAccompanimentAsync(new() { SubjectCode = Subject, StepType = StepType.ReadyToStart })).Name);
        Assert.Equal("ru.The_test_is_over_thank_you.ogg", (await kims.GetSoundAccompanimentAsync(new() { SubjectCode = 34, StepType = StepType.Finish })).Name);
        Assert.Equal("voice_techKim.Task_N1.ogg", (await kims.GetSoundAccompanimentAsync(new() { KimNumber = "tech_kim", StepType = StepType.Task, Number = 1 })).Name);
        Assert.Null(await kims.GetSoundAccompanimentAsync(new() { SubjectCode = Subject, StepType = StepType.Question, Number = 9 }));
    }
}

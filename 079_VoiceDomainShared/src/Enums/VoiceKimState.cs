/*
 * Values written as the logger element of each exported LogItem entry.
 */
namespace Voice.Domain.Shared.Enums;

public enum VoiceKimState
{
    Exam,

    ExamRecorder,

    ExamManager,

    FileRecord,

    SoundRecorder,

    SoundPlayer,

    DecodedRecord,

    CubicSampleInConverter,

    WasapiAudioInterface,
}

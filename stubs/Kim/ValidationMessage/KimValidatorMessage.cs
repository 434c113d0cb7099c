// Replaces part of the outside Kim library: the numbered messages of the key and KIM checks.
namespace Kim.ValidationMessage;

public enum KimValidatorMessageType
{
    KeyFileUnreadable = 101,
    WrongExamDate = 103,
    WrongRegion = 104,
    WrongStation = 105,
    WrongComputer = 106,
    WrongAuditorium = 108,
    InvalidKey = 110,
    NoKeyForSubject = 111,
    WrongToken = 201,
    DecryptionFailed = 301
}

public class KimValidatorMessage
{
    private static readonly Dictionary<int, string> Texts = new()
    {
        [101] = "Не удалось прочитать файл ключа доступа к ЭМ.",
        [103] = "Дата экзамена в ключе доступа не совпадает с датой экзамена.",
        [104] = "Код региона в ключе доступа не совпадает с кодом региона станции.",
        [105] = "Код ППЭ в ключе доступа не совпадает с кодом ППЭ станции.",
        [106] = "Ключ доступа выпущен не для этого компьютера.",
        [108] = "Ключ доступа выпущен для другой аудитории.",
        [110] = "Ключ доступа к ЭМ недействителен.",
        [111] = "В ключе доступа нет ключей для этого предмета.",
        [201] = "Ключ доступа выпущен не для загруженного токена.",
        [301] = "Не удалось расшифровать ЭМ: ключ доступа не подходит к пакету."
    };

    private KimValidatorMessage(KimValidatorMessageType messageType) => MessageType = messageType;

    public KimValidatorMessageType MessageType { get; }

    public static KimValidatorMessage GetByCode(int code) =>
        Texts.ContainsKey(code) ? new((KimValidatorMessageType)code) : throw new ArgumentOutOfRangeException(nameof(code));

    public override string ToString() => $"{(int)MessageType}: {Texts[(int)MessageType]}";
}

using Kege.Domain.Shared.Entities;
using Kege.Domain.Shared.Extensions;
using Kege.Domain.Shared.Models.Export;
using Kege.Domain.Shared.Services;
using Kim.Common.Infrastructure.Entities;
using Kim.Common.Infrastructure.Enums;
using Kim.ProtocolEntities.Enums;
using Kim.ProtocolEntities.Protocols;

namespace Kege.Domain.Services
{
    /// <summary>
    /// Билдер журнала
    /// </summary>
    internal class JournalBuilder : IJournalBuilder
    {
        /// <summary>
        /// Nothing resets these fields, so a reused instance carries values from earlier Add calls
        /// into the next Build. _finishType and _endExamReason keep their default values when their
        /// Add methods are never called.
        /// </summary>
        private int _finishType;
        private string? _appVersion;
        /// <summary>
        /// The hash is stored here and its source value in the next field. They land in
        /// ComputerUniqueHash and ComputerUniqueValue respectively.
        /// </summary>
        private string? _computerUniqueHash;
        private string _computerUniqueHashValue;
        private DateTime? _keyUploadDateTime;
        private EndExamReason _endExamReason;
        private KegeKim? _kimInfo;
        private ExamInfo _examInfo;
        private ComputerInfo _computerInfo;

        /// <summary>
        /// Добавляет версию приложения
        /// </summary>
        /// <param name="appVersion">Версия</param>
        /// <returns>Экземпляр билдера журнала</returns>
        public IJournalBuilder AddAppVersion(string appVersion)
        {
            _appVersion = appVersion;

            return this;
        }

        /// <summary>
        /// Добавляет информацию о компьютере
        /// </summary>
        /// <param name="computerInfo">Данные о компьютере</param>
        /// <returns>Экземпляр билдера журнала</returns>
        public IJournalBuilder AddComputerInfo(ComputerInfo computerInfo)
        {
            _computerInfo = computerInfo;
            return this;
        }

        /// <summary>
        /// Добавляет хэш-сумму компьютера
        /// </summary>
        /// <param name="computerUniqueHash">Хэш-сумма</param>
        /// <returns>Экземпляр билдера журнала</returns>
        public IJournalBuilder AddComputerUniqueHash(string computerUniqueHash)
        {
            _computerUniqueHash = computerUniqueHash;

            return this;
        }

        /// <summary>
        /// Добавляет уникальный идентификатор компьютера
        /// </summary>
        /// <param name="computerUniqueHashValue">Уникальный идентификатор</param>
        /// <returns>Экземпляр билдера журнала</returns>
        public IJournalBuilder AddComputerUniqueValue(string computerUniqueHashValue)
        {
            _computerUniqueHashValue = computerUniqueHashValue;

            return this;
        }

        /// <summary>
        /// Добавляет информацию о причине состояния по которому завершился экзамен
        /// </summary>
        /// <param name="endExamReason">Причина</param>
        /// <returns>Экземпляр билдера журнала</returns>
        public IJournalBuilder AddEndExamReason(EndExamReason endExamReason)
        {
            _endExamReason = endExamReason;

            return this;
        }

        /// <summary>
        /// Добавляет информацию об экзамене
        /// </summary>
        /// <param name="examInfo">Информация об экзамене</param>
        /// <returns>Экземпляр билдера журнала</returns>
        public IJournalBuilder AddExamInfo(ExamInfo examInfo)
        {
            _examInfo = examInfo;

            return this;
        }

        /// <summary>
        /// Добавляет информацию о дате и времени выгрузки ключа дешифровки КИМ
        /// </summary>
        /// <param name="keyUploadDate">Дата и время выгрузки</param>
        /// <returns>Экземпляр билдера журнала</returns>
        public IJournalBuilder AddKeyUploadInfo(DateTime? keyUploadDate)
        {
            // Null is stored as is. Build turns it into DateTime.MinValue.
            _keyUploadDateTime = keyUploadDate;

            return this;
        }

        /// <summary>
        /// Добавляет информацию о КИМ
        /// </summary>
        /// <param name="kimInfo">Информация о КИМ</param>
        /// <returns>Экземпляр билдера журнала</returns>
        public IJournalBuilder AddKimInfo(KegeKim kimInfo)
        {
            _kimInfo = kimInfo;

            return this;
        }

        /// <summary>
        /// Добавляет тип окончания экзамена
        /// </summary>
        /// <param name="finishType">Тип</param>
        /// <returns></returns>
        public IJournalBuilder AddFinishType(int finishType)
        {
            _finishType = finishType;

            return this;
        }

        /// <summary>
        /// Создает структуру журнала
        /// </summary>
        /// <returns>Структура журнала</returns>
        public ProtocolKegeReport Build()
        {
            // Only ExamInfo members are read directly. Every other input falls back when absent:
            // no KIM data gives TaskCount 0, an empty KimNumber, and null dates, CheckSum and
            // AnswerDumps. WaveCode is always 0. Place pads ComputerNumber to at least three
            // digits, so 7 becomes "007" and 1234 stays "1234". AnswerDumps lists the numbers of
            // answered tasks as text, so with tasks 1 and 3 answered it holds "1" and "3".
            // CheckSum is computed over the task list together with KimNumber. IsOvz selects the
            // offline OVZ station version; otherwise the online version is used.
            return new ProtocolKegeReport
            {
                RegionCode = _examInfo.RegionCode,
                StationCode = _examInfo.StationCode,
                SubjectCode = _examInfo.SubjectCode,
                WaveCode = 0,
                SubjectName = _examInfo.SubjectName,
                ExamDate = _examInfo.ExamDate,
                AuditoryCode = _examInfo.AuditoriumCode,
                PositionNumber = _examInfo.ComputerNumber,
                IsReserve = _examInfo.IsReserve,
                SoftVersion = _appVersion,
                Place = $"{_examInfo.ComputerNumber:000}",
                ComputerInfo = _computerInfo,
                KeyUploadDate = _keyUploadDateTime ?? DateTime.MinValue,
                Reason = _endExamReason,
                FinishType = _finishType,
                TaskCount = _kimInfo?.KegeTasks.Count(t => t.KegeAnswers.Any()) ?? 0,
                ComputerUniqueValue = _computerUniqueHashValue,
                ComputerUniqueHash = _computerUniqueHash,
                CompleteExam = _kimInfo?.FinishExamDate,
                CheckSum = _kimInfo?.KegeTasks.ToList().GetAnswersHash(_kimInfo.KimNumber),
                ExamType = _examInfo.ExamType,
                InputRegisterNumber = _kimInfo?.CreateDateTime,
                DateTimeExportRecords = _kimInfo?.SaveDateTime,
                StationVersion = _examInfo.IsOvz
                    ? StationVersion.UnifiedStateExamOvzOfflineMode
                    : StationVersion.OnlineModeUnifiedStateExam,
                KimNumber = _kimInfo?.KimNumber ?? "",
                BeginExam = _kimInfo?.StartExamDate,
                AgreementDate = _kimInfo?.AgreementDate,
                AnswerDumps = _kimInfo?.KegeTasks
                    .Where(task => task.KegeAnswers is not null && task.KegeAnswers.Any())
                    .Select(task => task.Number.ToString())
                    .ToList(),
            };
        }
    }
}

namespace Scan.Domain.Dramerix.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Reports.Domain.Contracts.Models;
    using Scan.Domain.Shared.Contracts.ReportBuilders;
    using Scan.Domain.Shared.Contracts.Reports;
    using Scan.Domain.Shared.Models.Reports;
    using global::Shared.Domain.Services;

    /// <summary>
    /// Модель протокола 15
    /// </summary>
    public class Protocol15ReportModel : ReportModel
    {
        /// <summary>
        /// Конструктор
        /// </summary>
		public Protocol15ReportModel()
		{
            // Starts empty, so on a model with no rooms every total reads 0 and MismatchBlanks
            // reads false.
            Auditoriums = new();
		}

        /// <summary>
        /// Аудитории
        /// </summary>
        public List<AuditoriumStatRow> Auditoriums { get; set; } 

        /// <summary>
        /// A1 всего
        /// </summary>
        public int TotalA1 => Auditoriums.Sum(i => i.A1);

        /// <summary>
        /// А2Ш1 всего
        /// </summary>
        public int TotalA2Sh1 => Auditoriums.Sum(i => i.A2Sh1);

        /// <summary>
        /// А2Ш2 всего
        /// </summary>
        public int TotalA2Sh2 => Auditoriums.Sum(i => i.A2Sh2);

        /// <summary>
        /// Бланки доп. всего
        /// </summary>
        public int TotalDop => Auditoriums.Sum(i => i.Dop);

        /// <summary>
        /// Штрих-кодированные "18" всего
        /// </summary>
        public int TotalMash18 => Auditoriums.Sum(i => i.Mash18);

        /// <summary>
        /// Штрих-кодированные "12.04" всего
        /// </summary>
        public int TotalMash1204 => Auditoriums.Sum(i => i.Mash1204);

        /// <summary>
        /// Шаблоны ППЭ 18, АК всего
        /// </summary>
        public int TotalShapePpe => Auditoriums.Sum(i => i.ShapePpe);

        /// <summary>
        /// Прочие шаблоны всего
        /// </summary>
        public int TotalShapePpeOther => Auditoriums.Sum(i => i.ShapePpeOther);

        /// <summary>
        /// Бланки экзаменов, выведенных из обработки всего
        /// </summary>
        public int TotalExportForbidden => Auditoriums.Sum(i => i.ExportForbidden);

        /// <summary>
        /// Неверный формат всего
        /// </summary>
        public int TotalBadFormat => Auditoriums.Sum(i => i.BadFormat);

        /// <summary>
        /// Ошибка распознавания
        /// </summary>
        public bool MismatchBlanks => Auditoriums.Any(a => a.MismatchBlanks);

        /// <summary>
        /// Время начала сканирования
        /// </summary>
        public string BeginScan { get; set; }

        /// <summary>
        /// Время окончания сканирования
        /// </summary>
        public string EndScan { get; set; }

        /// <summary>
        /// Текущая страница
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// Всего страниц
        /// </summary>
        public int CountPage { get; set; }

    }

    /// <summary>
    /// Fluent builder: the Add methods return this and can be called in any order. Build reads
    /// ExamInfo members and calls ToList on Auditoriums without null checks, so both must be set
    /// first. Scan session and page info are optional.
    /// </summary>
    internal class Protocol15ReportModelBuilder: IProtocol15ReportModelBuilder
    {
        /// <summary>
        /// Page fields stay 0 if AddPageInfo is never called.
        /// </summary>
        private int _totalPage;
        private int _currentPage;

        /// <summary>
        /// Информация по полю "Экзамен"
        /// </summary>
        public ExamInfo ExamInfo { get; set; }

        /// <summary>
        /// Информация по полю "Сеанс сканирования"
        /// </summary>
        public ScanSessionInfo ScanSessionInfo { get; set; }

        /// <summary>
        /// Аудитории
        /// </summary>
        public IEnumerable<AuditoriumStatRow> Auditoriums { get; set; }

        /// <summary>
        /// Добавление информации по полю "Экзамен"
        /// </summary>
        /// <param name="examInfo">Информация по полю "Экзамен"</param>
        /// <returns>Вернет <see cref="IProtocol15ReportModelBuilder"/></returns>
        public IProtocol15ReportModelBuilder AddExamInfo(ExamInfo examInfo)
        {
            ExamInfo = examInfo;
            return this;
        }

        /// <summary>
        /// Добавление информации по полю "Сеанс сканирования"
        /// </summary>
        /// <param name="scanSessionInfo">Информация по полю "Сеанс сканирования"</param>
        /// <returns>Вернет <see cref="IProtocol15ReportModelBuilder"/></returns>
        public IProtocol15ReportModelBuilder AddScanSessionInfo(ScanSessionInfo scanSessionInfo)
        {
            ScanSessionInfo = scanSessionInfo;
            return this;
        }

        /// <summary>
        /// Добавление аудиторий
        /// </summary>
        /// <param name="auditoriums">Аудитории</param>
        /// <returns>Вернет <see cref="IProtocol15ReportModelBuilder"/></returns>
        public IProtocol15ReportModelBuilder AddAuditoriums(IEnumerable<AuditoriumStatRow> auditoriums)
        {
            Auditoriums = auditoriums;
            return this;
        }

        /// <summary>
        /// Добавление информации по номеру страницы
        /// </summary>
        /// <param name="current">Текущая страница</param>
        /// <param name="total">Всего страниц</param>
        /// <returns>Вернет <see cref="IProtocol15ReportModelBuilder"/></returns>
        public IProtocol15ReportModelBuilder AddPageInfo(int current, int total)
        {
            // Copied to the model unchecked; nothing here ties current to the range 1..total.
            _currentPage   = current;
            _totalPage     = total;
            return this;
        }

        /// <summary>
        /// Построение модели протокола 15
        /// </summary>
        /// <returns>Вернет <see cref="Protocol15ReportModel"/>протокола 15</returns>
        public ReportModel Build()
        {
            // For numeric codes the custom formats pad with zeros to a fixed width: region 7 gives
            // "07", MSU code 5 gives "005", station 42 gives "0042". The exam date prints as eight
            // digits with no separators. Scan times use HHmm, so 09:05 gives "0905". Without a
            // scan session each time becomes four spaces, which keeps the width. SubjectName is
            // upper-cased with the current culture. CreateDate uses local time. ToList snapshots
            // the rooms, so later changes to the source sequence do not reach the model.
            var result = new Protocol15ReportModel
            {
                ModuleType     = $"{ExamInfo.ModuleType}",
                ModuleName     = ExamInfo.ModuleName,
                RegionCode     = $"{ExamInfo.RegionCode:00}",
                MsuCode        = $"{ExamInfo.MsuCode:000}",
                StationCode    = $"{ExamInfo.StationCode:0000}",
                PositionNumber = $"{ExamInfo.ComputerNumber:000}",
                IsReserve      = ExamInfo.IsReserve,
                SubjectCode    = $"{ExamInfo.SubjectCode:00}",
                SubjectName    = ExamInfo.SubjectName.ToUpper(),
                ExamDate       = $"{ExamInfo.ExamDate:ddMMyyyy}",
                BeginScan      = ScanSessionInfo?.BeginScan.ToString("HHmm") ?? new string (' ', 4),
                EndScan        = ScanSessionInfo?.EndScan.ToString("HHmm") ?? new string(' ', 4),
                CreateDate     = $"{DateTime.Now:dd.MM.yyyy HH:mm:ss}",
                Auditoriums    = Auditoriums.ToList(),
                Page           = _currentPage,
                CountPage      = _totalPage
            };
            return result;
        }

    }

    /// <summary>
    /// The template is chosen by this resource name, so the string has to match the HTML file's
    /// resource path.
    /// </summary>
    internal class Protocol15Source : StringResource, IProtocol15Source
    {
        protected override string ResourceName => "Resources.ReportTemplates.Protocol15.html";
    }

    /// <summary>
    /// Staff variant of protocol 15; it has its own template.
    /// </summary>
    internal class Protocol15StaffSource : StringResource, IProtocol15StaffSource
    {
        protected override string ResourceName => "Resources.ReportTemplates.Protocol15_Staff.html";
    }
}

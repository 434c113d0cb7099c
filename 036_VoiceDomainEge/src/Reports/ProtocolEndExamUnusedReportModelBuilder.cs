/*
 * Builds the model for the end-of-exam protocol variant that carries an end reason instead of work
 * data. AddExamInfo and AddEndExamReason store their arguments and return the same builder, and
 * Build formats the exam info the same way as the other protocol builders. Exam info must be added
 * before Build, which reads its members.
 */
using System;
using Kim.Extension;
using Reports.Domain.Contracts.Models;
using Shared.Application.Contracts.Enums;
using Voice.Domain.Shared.Models.Export;
using Voice.Domain.Shared.Reports;
using Voice.Domain.Shared.Services.ReportBuilders;

namespace Voice.Domain.Ege.Reports
{
    internal class ProtocolEndExamUnusedReportModelBuilder : IProtocolEndExamUnusedReportModelBuilder
    {
        /// <summary>
        /// Keeps the enum's default value if AddEndExamReason is never called, since Build copies
        /// it without a check.
        /// </summary>
        private EndExamReason _endExamReason;
        private ExamInfo _examInfo;

        public ReportModel Build()
        {
            // Four-digit zero padding, or four spaces when no auditorium code is set, so the
            // column width stays fixed.
            string auditoriumCode = _examInfo.AuditoriumCode.HasValue
                ? $"{_examInfo.AuditoriumCode:0000}"
                : new string(' ', 4);

            var report = new ProtocolEndExamUnusedReportModel
            {
                CreateDate = $"{DateTime.Now:dd.MM.yyyy HH:mm:ss}",
                RegionCode = $"{_examInfo.RegionCode:00}",
                StationCode = $"{_examInfo.StationCode:0000}",
                MsuCode = $"{_examInfo.MsuCode:000}",
                PositionNumber = $"{_examInfo.ComputerNumber:000}",
                AuditoriumCode = auditoriumCode,
                IsReserve = _examInfo.IsReserve,
                IsOvz = _examInfo.IsOvz,
                ModuleName = _examInfo.ModuleType.GetDescription(),
                ModuleType = $"{_examInfo.ModuleType}",
                ExamDate = $"{_examInfo.ExamDate:ddMMyyyy}",
                SubjectCode = $"{_examInfo.SubjectCode:00}",
                SubjectName = _examInfo.SubjectName.ToUpper(),
                EndExamReason = _endExamReason
            };

            return report;
        }

        public IProtocolEndExamUnusedReportModelBuilder AddExamInfo(ExamInfo examInfo)
        {
            _examInfo = examInfo;
            return this;
        }

        public IProtocolEndExamUnusedReportModelBuilder AddEndExamReason(EndExamReason endExamReason)
        {
            _endExamReason = endExamReason;
            return this;
        }
    }
}

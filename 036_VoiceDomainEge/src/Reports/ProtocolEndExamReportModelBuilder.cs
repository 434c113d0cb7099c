/*
 * Gathers exam, key, answer-saving, work and paging data through fluent Add methods that store
 * their arguments and return the same builder, then Build formats them into a
 * ProtocolEndExamReportModel. On the way, GetWorks pads short answer lists with empty placeholder
 * answers so each such work lists one entry per task of the working set. AddExamInfo and AddWorks
 * must come before Build, since Build reads both.
 */
using System;
using System.Collections.Generic;
using Kim.Extension;
using Reports.Domain.Contracts.Models;
using Voice.Domain.Shared.Models.Export;
using Voice.Domain.Shared.Models.Report;
using Voice.Domain.Shared.Reports;
using Voice.Domain.Shared.Services.ReportBuilders;
using Answer = Voice.Domain.Shared.Models.Report.Answer;

namespace Voice.Domain.Ege.Reports
{
    internal class ProtocolEndExamReportModelBuilder : IProtocolEndExamReportModelBuilder
    {
        private ExamInfo _examInfo;
        private List<Work> _works;
        private int _workingSet;
        private DateTime _keyLoadDateTime;
        /// <summary>
        /// Null means answers were never saved; Build then writes a fixed text instead of a
        /// timestamp.
        /// </summary>
        private DateTime? _saveAnswerTime;
        private int _currentPage;
        private int _totalPage;

        public ReportModel Build()
        {
            string auditoriumCode = _examInfo.AuditoriumCode.HasValue
                ? $"{_examInfo.AuditoriumCode:0000}"
                : new string(' ', 4);

            var report = new ProtocolEndExamReportModel
            {
                CreateDate = $"{DateTime.Now:dd.MM.yyyy HH:mm:ss}",
                KeyUploadTime = $"{_keyLoadDateTime:HH:mm}",
                SaveAnswerTime = _saveAnswerTime.HasValue ? $"{_saveAnswerTime:dd.MM.yyyy HH:mm:ss}" : "Не выполнялось",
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
                Works = GetWorks(),
                WorkingSet = _workingSet,
                Page = _currentPage,
                TotalPages = _totalPage
            };

            return report;
        }

        public IProtocolEndExamReportModelBuilder AddExamInfo(ExamInfo examInfo)
        {
            _examInfo = examInfo;
            return this;
        }

        public IProtocolEndExamReportModelBuilder AddKeyInfo(DateTime keyLoadDateTime)
        {
            _keyLoadDateTime = keyLoadDateTime;
            return this;
        }

        public IProtocolEndExamReportModelBuilder AddSaveAnswerTime(DateTime? saveAnswerTime)
        {
            _saveAnswerTime = saveAnswerTime;
            return this;
        }

        public IProtocolEndExamReportModelBuilder AddWorks(List<Work> works)
        {
            _works = works;
            return this;
        }

        public IProtocolEndExamReportModelBuilder AddWorkingSet(int set)
        {
            _workingSet = set;
            return this;
        }

        public IProtocolEndExamReportModelBuilder AddPageInfo(int current, int total)
        {
            _currentPage = current;
            _totalPage = total;
            return this;
        }

        /// <summary>
        /// Edits the supplied Work objects in place and returns the same list that was given to
        /// AddWorks. For working set 4 and answers for tasks 0 and 2, task 1 is inserted at index 1
        /// and task 3 at index 3, giving tasks 0 to 3 in order; the existing answers stay in place.
        /// </summary>
        private List<Work> GetWorks()
        {
            foreach (var work in _works)
            {
                // A work that already holds at least working-set answers is left as it is, without
                // checking which task numbers those answers have.
                if (work.Answers.Count < _workingSet)
                {
                    for (int i = 0; i < _workingSet; i++)
                    {
                        if (!work.Answers.Exists(w => w.TaskNumber == i))
                        {
                            work.Answers.Insert(i, new Answer { TaskNumber = i, Duration = string.Empty, FileName = string.Empty, StartTime = string.Empty, Size = null });
                        }
                    }
                }
            }

            return _works;
        }
    }
}

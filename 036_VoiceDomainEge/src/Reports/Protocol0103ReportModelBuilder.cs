/*
 * Collects the inputs for the 0103 protocol report through fluent Add methods, each of which
 * stores its argument in a field and returns the same builder. Build then turns those fields into
 * a Protocol0103ReportModel. Build reads members of the exam info, the internet package and both
 * audio devices, so those four must be added before it is called. The passport and computer info
 * are handed over unchanged. Fields keep their values after Build, so a second Build reuses them.
 */
using System;
using ExamManagement.Application.Contracts.Models;
using Kim.Extension;
using Reports.Domain.Contracts.Models;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Models.Export;
using Voice.Domain.Shared.Reports;
using Voice.Domain.Shared.Services.ReportBuilders;

namespace Voice.Domain.Ege.Reports
{
    internal class Protocol0103ReportModelBuilder : IProtocol0103ReportModelBuilder
    {
        private ExamInfo _examInfo;
        private InternetPackageInfo _internetPackage;
        private Equipment _audioInputDevice;
        private Equipment _audioOutputDevice;
        private Passport _passport;
        private ComputerInfo _computerInfo;

        public ReportModel Build()
        {
            // A present code is zero-padded to four digits, so 7 becomes "0007"; a missing one
            // becomes four spaces, which keeps the field the same width either way.
            string auditoriumCode = _examInfo.AuditoriumCode.HasValue
                ? $"{_examInfo.AuditoriumCode:0000}"
                : new string(' ', 4);

            // CreateDate is the local time at the moment Build runs, ExamDate has no separators
            // between day, month and year, and numeric codes are padded to fixed widths, so region
            // 5 gives "05".
            return new Protocol0103ReportModel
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
                FullPackageFileName = _internetPackage.FileName,
                FullPackageLoadDate = $"{_internetPackage.LoadDate:dd.MM.yyyy HH:mm}",
                Passport = _passport,
                ComputerInfo = _computerInfo,
                AudioInputDevice = _audioInputDevice.Name,
                AudioOutputDevice = _audioOutputDevice.Name,
            };
        }

        public IProtocol0103ReportModelBuilder AddExamInfo(ExamInfo examInfo)
        {
            _examInfo = examInfo;
            return this;
        }

        public IProtocol0103ReportModelBuilder AddInternetPackage(InternetPackageInfo internetPackage)
        {
            _internetPackage = internetPackage;
            return this;
        }

        public IProtocol0103ReportModelBuilder AddAudioInputDevice(Equipment equipment)
        {
            _audioInputDevice = equipment;
            return this;
        }

        public IProtocol0103ReportModelBuilder AddAudioOutputDevice(Equipment equipment)
        {
            _audioOutputDevice = equipment;
            return this;
        }

        public IProtocol0103ReportModelBuilder AddPassport(Passport passport)
        {
            _passport = passport;
            return this;
        }

        public IProtocol0103ReportModelBuilder AddComputerInfo(ComputerInfo computerInfo)
        {
            _computerInfo = computerInfo;
            return this;
        }
    }
}

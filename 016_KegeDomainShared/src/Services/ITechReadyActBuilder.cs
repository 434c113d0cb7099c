/*
 * A fluent builder producing an ActKegeReport. Each Add method returns the builder so calls can be
 * chained. It collects the app version, exam and computer data, the computer hash and value,
 * certificate data, internet and certificate package info, the registered software list and the
 * passport before Build is called.
 */
using Kege.Domain.Shared.Models.Export;
using Kim.Common.Infrastructure.Entities;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Items;

namespace Kege.Domain.Shared.Services;

public interface ITechReadyActBuilder
{
    ITechReadyActBuilder AddAppVersion(string appVersion);
    ITechReadyActBuilder AddExamInfo(ExamInfo examInfo);
    ITechReadyActBuilder AddComputerInfo(ComputerInfo computerInfo);
    ITechReadyActBuilder AddComputerUniqueHash(string computerUniqueHash);
    ITechReadyActBuilder AddComputerUniqueValue(string computerUniqueHashValue);
    ITechReadyActBuilder AddCertificateInfo(CertificateInfo certificateInfo);
    ITechReadyActBuilder AddInternetPackageInfo(InternetPackageInfo internetPackageInfo);
    ITechReadyActBuilder AddCertPackageInfo(CertPackageInfo certPackageInfo);
    ITechReadyActBuilder AddRegisteredSoftware(List<RegisteredSoftware> software);
    ITechReadyActBuilder AddPassport(Passport passport);
    ActKegeReport Build();
}

/*
 * Specialises the shared FullPackageService by taking its full-package folder from configuration.
 * All the other dependencies are passed straight to the base constructor.
 */
using AutoMapper;
using ExamManagement.Ef;
using Kim.Creator.FullPackages;
using Kim.Creator.Package;
using Repository.Ef;
using Shared.Application.Contracts.Services;

namespace FullPackage.Domain.Ege.Services;

public class FullPackageService : Domain.Services.FullPackageService
{
    private readonly IConfigurationService _configurationService;

    /// <summary>
    /// The base constructor takes packager, repository and mapper in a different order from this
    /// constructor's parameters.
    /// </summary>
    public FullPackageService(IFullPackageCreator packageCreator, 
        IConfigurationService configurationService,
        IPackageCreator packager,
        IMapper mapper,
        IRepository<ExamManagementDbContext> repository) :
        base(packageCreator, packager, repository, mapper)
    {
        _configurationService = configurationService;
    }

    /// <summary>
    /// The path is read from the configuration service on every call, not stored when the service
    /// is constructed.
    /// </summary>
    protected override string FullPackageFolder() => _configurationService.FullPackagePath;
}

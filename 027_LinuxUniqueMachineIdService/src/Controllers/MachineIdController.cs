/*
 * Exposes three GET endpoints under /MachineId. The version endpoint reports this service's own
 * assembly name and version. The computer-info and hash endpoints return the injected
 * IUniqueHashManager's Linux data and hash.
 */
using Microsoft.AspNetCore.Mvc;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;

namespace LinuxUniqueMachineIdService.Controllers
{
    /// <summary>
    /// This computer as the programs see it: the service's version, the machine data and the hash of it.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class MachineIdController : ControllerBase
    {
        private readonly IUniqueHashManager _hashManager;

        public MachineIdController(IUniqueHashManager hashManager)
        {
            _hashManager = hashManager;
        }

        /// <summary>
        /// GetType().Assembly is the assembly holding this controller, so the reported version is
        /// this service's.
        /// </summary>
        [HttpGet]
        [Route("version")]
        public AppVersion Version() => new()
        {
            AppName = GetType().Assembly.GetName().Name,
            Version = GetType().Assembly.GetName().Version!.ToString()
        };

        [HttpGet]
        [Route("computer-info")]
        public LinuxSystemData ComputerInfo() => _hashManager.GetLinuxSystemData();

        /// <summary>
        /// Each call rereads the machine data, so the hash always matches what computer-info would
        /// return at that moment.
        /// </summary>
        [HttpGet]
        [Route("hash")]
        public ComputerUniqueHash GetHash() => _hashManager.GetLinuxHash();
    }
}

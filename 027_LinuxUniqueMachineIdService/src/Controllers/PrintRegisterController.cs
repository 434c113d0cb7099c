/*
 * Exposes HTTP endpoints under the PrintRegister route for setting and reading the DBO2 and KIM
 * numbers and for checking CUPS settings. Each action hands its request to an injected
 * IPrintRegisterService or ICupsSettingsService and returns that result unchanged, except the CUPS
 * check, which serializes the result again.
 */
using LinuxUniqueMachineIdService.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Shared.Application.Contracts.Services;
using Shared.Application.Contracts.Models;

namespace LinuxUniqueMachineIdService.Controllers
{
    /// <summary>
    /// ApiController makes ASP.NET Core bind PrintRegisterArgument from the JSON body and answer
    /// 400 on a binding failure before any action runs.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class PrintRegisterController : ControllerBase
    {
        private readonly ICupsSettingsService _cupsSettingsService;
        private readonly IPrintRegisterService _printRegisterService;

        public PrintRegisterController(ICupsSettingsService cupsSettingsService, IPrintRegisterService printRegisterService)
        {
            _cupsSettingsService = cupsSettingsService;
            _printRegisterService = printRegisterService;
        }

        [HttpPost]
        [Route("set-dbo2-number")]
        public async Task<bool> SetDbo2Number(PrintRegisterArgument argument)
        {
            bool response = await _printRegisterService.SetDbo2Number(argument);
            return response;
        }

        /// <summary>
        /// Reading uses POST so the argument can travel in the body; with Produces JSON, the
        /// returned string goes out as a quoted JSON string.
        /// </summary>
        [HttpPost]
        [Route("get-dbo2-number")]
        [Produces("application/json")]
        public async Task<string> ReadDbo2Number(PrintRegisterArgument argument)
        {
            string number = await _printRegisterService.ReadDbo2Number(argument);
            return number;
        }
        
        [HttpPost]
        [Route("set-kim-number")]
        public async Task<bool> SetKimNumber(PrintRegisterArgument argument)
        {
            bool response = await _printRegisterService.SetKimNumber(argument);
            return response;
        }

        [HttpPost]
        [Route("get-kim-number")]
        [Produces("application/json")]
        public async Task<string> ReadKimNumber(PrintRegisterArgument argument)
        {
            string number = await _printRegisterService.ReadKimNumber(argument);
            return number;
        }
        
        [HttpGet]
        [Route("check-cups-settings")]
        public async Task<string> CheckCupsSettings()
        {
            var response = await _cupsSettingsService.CheckCupsSettings();
            // The service already returns a string, so serializing it again sends a JSON string
            // literal, with quotes and escapes, rather than the raw text.
            return System.Text.Json.JsonSerializer.Serialize(response);
        }
    }
}

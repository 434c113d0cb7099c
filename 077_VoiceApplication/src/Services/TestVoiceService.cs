/*
 * Fetches one test voice item from an injected source and returns it converted by AutoMapper into
 * the application-layer File model.
 */
using AutoMapper;
using System.Threading.Tasks;
using Voice.Application.Contracts.Services;
using Voice.Domain.Shared.Services;

namespace Voice.Application.Services
{
    internal class TestVoiceService : ITestVoiceService
    {
        private readonly IMapper _mapper;
        private readonly ITestVoiceSource _testVoiceSource;

        public TestVoiceService(ITestVoiceSource testVoiceSource
            , IMapper mapper)
        {
            _testVoiceSource = testVoiceSource;
            _mapper = mapper;
        }

        public async Task<Shared.Application.Contracts.Models.File> GetAsync()
        {
            var result = await _testVoiceSource.GetAsync();
            // The conversion depends on AutoMapper having a map configured from the source's
            // result type to File, or Map throws at runtime.
            return _mapper.Map<Shared.Application.Contracts.Models.File>(result);
        }
    }
}

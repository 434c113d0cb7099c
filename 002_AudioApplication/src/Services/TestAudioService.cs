/*
 * Backs the equipment-test screen. It passes the test Ogg clip and its info straight from the test
 * source, and it reads and saves the audio device through the shared equipment service. AutoMapper
 * converts between AudioDevice and Equipment, using the profile that tags the equipment type and
 * defaults a missing volume to 1.0.
 */
using Audio.Application.Contracts.Models;
using Audio.Application.Contracts.Services;
using Audio.Domain.Shared.Entities;
using Audio.Domain.Shared.Services;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Models;

namespace Audio.Application.Services;

internal class TestAudioService : ITestAudioService
{
    private readonly IEquipmentService _equipmentService;
    private readonly AutoMapper.IMapper _mapper;
    private readonly ITestOggSource _oggSource;

    public TestAudioService(ITestOggSource oggSource, 
        IEquipmentService equipmentService, 
        AutoMapper.IMapper mapper)
    {
        _oggSource = oggSource;
        _equipmentService = equipmentService;
        _mapper = mapper;
    }

    public async Task<TestOggFile> GetAudioAsync()
    {
        // Returns the test clip as the source gives it, with no mapping.
        return await _oggSource.GetOgg();
    }

    public async Task<int> GetOggInfoAsync()
    {
        return await _oggSource.GetOggInfo();
    }

    public async Task<AudioDevice> GetAudioDeviceAsync()
    {
        // Asks for the saved equipment of the audio-device type and maps it to AudioDevice.
        var audioDevice = await _equipmentService.GetEquipmentAsync(EquipmentType.AudioDevice);
        return _mapper.Map<AudioDevice>(audioDevice);
    }

    public async Task SaveDeviceAsync(AudioDevice audioDevice)
    {
        // The mapping sets EquipmentType to AudioDevice, so the saved record is the one
        // GetAudioDeviceAsync and AudioChecker look up.
        var equipment = _mapper.Map<Equipment>(audioDevice);
        await _equipmentService.SaveEquipmentAsync(equipment);
    }
}

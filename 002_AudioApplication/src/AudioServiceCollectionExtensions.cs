/*
 * Registers the audio module in the dependency injection container. It loads the AutoMapper
 * profiles from this assembly, binds the generic repository to AudioDbContext, and adds scoped
 * services for test audio, the checklist check and exam audio playback.
 */
using Audio.Application.Contracts.Services;
using Audio.Application.Services;
using Audio.Domain.Shared.Services;
using Audio.Ef;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Repository.Ef;
using System.Reflection;

namespace Audio.Application;

public static class AudioServiceCollectionExtensions
{    
    public static void ConfigureAudio(this IServiceCollection services, IConfiguration config)
    {
        var assembly = Assembly.GetExecutingAssembly();
        // Scanning the executing assembly finds AudioMappingsProfile and PlaybackMappingsProfile,
        // which the audio services' injected mappers use.
        services.AddAutoMapper(assembly);

        // Репозиторий
        services.AddScoped<IRepository<AudioDbContext>, Repository<AudioDbContext>>();

        // Тестовое аудио
        services.AddScoped<ITestAudioService, TestAudioService>();
        // Чекер аудио
        services.AddScoped<IAudioChecker, AudioChecker>();
        // Сервис аудио
        services.AddScoped<IAudioService, AudioService>();        
    }
}

/*
 * Builds and starts the web host, registering the cache, app configuration, controllers and
 * development-only Swagger. After the build, it awaits the database migration and then
 * GrandFolderPermissionsAsync before the pipeline is set up and run.
 */
using App.Configuration.Ege;
using ExamManagement.Ef.Migration;
using Microsoft.AspNetCore.Mvc;
using System.Text.Json.Serialization;

class Program
{
    static async Task Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        builder.Services.AddMemoryCache();
        builder.Services.ConfigureAppEge(builder.Configuration);

        builder.Services.AddControllers().AddJsonOptions(o =>
        {
            // Enums are written and read as their names, not numbers, in JSON.
            o.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
        });

        builder.Services.AddEndpointsApiExplorer();

        if (builder.Environment.IsDevelopment())
        {
            builder.Services.AddSwaggerGen();
        }

        builder.Services.AddCors(policyBuilder =>
        {
            policyBuilder.AddDefaultPolicy(policy =>
            {
                policy.SetIsOriginAllowed((origin) => Uri.TryCreate(origin, UriKind.Absolute, out var uri) && uri.Host == "localhost")
                    .AllowAnyHeader()
                    .AllowAnyMethod();
            });
        });

        var app = builder.Build();
        await app.Services.UseExamManagementDbMigration();
        await app.Services.GrandFolderPermissionsAsync();

        if (app.Environment.IsDevelopment())
        {
            app.UseSwagger();
            app.UseSwaggerUI();
        }

        app.UseCors();
        app.MapControllers();
        app.Run();
    }
}

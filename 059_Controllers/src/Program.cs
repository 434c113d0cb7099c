/*
 * Builds and runs the web host. It registers caching, app configuration, controllers, Swagger and
 * a localhost-only CORS policy, then awaits migration and GrandFolderPermissionsAsync before
 * mapping controllers and serving.
 */
using App.Configuration.Ege;
using ExamManagement.Ef.Migration;
using System.Text.Json;
using System.Text.Json.Serialization;
using PrintDboApi.Controllers;

await ProcessArgs(args);
return;

static async Task ProcessArgs(string[] args)
{
  var builder = WebApplication.CreateBuilder(args);

  // Add services to the container.
  builder.Services.AddMemoryCache();
  builder.Services.ConfigureAppEge(builder.Configuration);

  builder.Services.AddControllers().AddJsonOptions(o =>
  {
    // Enums such as PrintStatus are written as their names in JSON and accepted as names or
    // numbers on input.
    o.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
  });

  builder.Services.AddEndpointsApiExplorer();
  builder.Services.AddSwaggerGen();

  builder.Services.AddCors(policyBuilder =>
    policyBuilder.AddDefaultPolicy(policy =>
    {
      policy.SetIsOriginAllowed(origin => Uri.TryCreate(origin, UriKind.Absolute, out var uri) && uri.Host == "localhost")
        .AllowAnyHeader()
        .AllowAnyMethod();
    })
  );

  var app = builder.Build();
  await app.Services.UseExamManagementDbMigration();
  await app.Services.GrandFolderPermissionsAsync();

  // Configure the HTTP request pipeline.
  if (app.Environment.IsDevelopment())
  {
    app.UseSwagger();
    app.UseSwaggerUI();
  }

  app.UseCors();
  app.MapControllers();
  app.Run();
}

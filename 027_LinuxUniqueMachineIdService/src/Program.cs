/*
 * Starts the machine-id web service. It registers controllers, Swagger, the options and the
 * services as singletons, then builds and runs the host.
 */
using LinuxUniqueMachineIdService.Services;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using Shared.Application.Services;

ProcessArgs(args);
// The top-level statements end here; ProcessArgs below is a local function that does all the work.
return;

static void ProcessArgs(string[] args)
{
  var builder = WebApplication.CreateBuilder(args);

  builder.Services.AddControllers();
  builder.Services.AddEndpointsApiExplorer();
  builder.Services.AddSwaggerGen();

  // ApplicationOptions:HiddenFolder, if set, keeps the print register there instead of the folder that each call names
  builder.Services.Configure<ApplicationOptions>(builder.Configuration.GetSection("ApplicationOptions"));
  // LinuxVersion is registered as its concrete type because UniqueHashManager takes it directly
  // rather than through an interface.
  builder.Services.AddSingleton<LinuxVersion>();
  builder.Services.AddSingleton<ICommandExecutor, CommandExecutor>();
  // As singletons, one instance of each service serves every request for the lifetime of the
  // process.
  builder.Services.AddSingleton<IUniqueHashManager, UniqueHashManager>();
  builder.Services.AddSingleton<IPrintRegisterService, PrintRegisterService>();
  builder.Services.AddSingleton<ICupsSettingsService, LinuxUniqueMachineIdService.Services.CupsSettingsService>();

  var app = builder.Build();

  // Swagger and its UI are served only when the environment is Development.
  if (app.Environment.IsDevelopment())
  {
    app.UseSwagger();
    app.UseSwaggerUI();
  }

  app.MapControllers();
  // Run blocks until the host shuts down.
  app.Run();
}

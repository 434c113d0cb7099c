/*
 * Starts the recognition web server. It registers the memory cache, the recognition application
 * services, the EGE domain services, the MVC controllers and Swagger, then serves the controllers
 * until shutdown.
 */
using Recognition.Application;
using Recognition.Domain.Ege;

ProcessArgs(args);
return;

static void ProcessArgs(string[] args)
{
  var builder = WebApplication.CreateBuilder(args);

  // Add services to the container.
  builder.Services.AddMemoryCache();
  builder.Services.ConfigureRecognitionApplication();
  builder.Services.ConfigureRecognitionDomainEge();

  builder.Services.AddControllers();

  builder.Services.AddEndpointsApiExplorer();
  builder.Services.AddSwaggerGen();

  var app = builder.Build();

  // Configure the HTTP request pipeline.
  if (app.Environment.IsDevelopment())
  {
    // Swagger and its UI are exposed only in the Development environment.
    app.UseSwagger();
    app.UseSwaggerUI();
  }

  app.MapControllers();
  app.Run();
}

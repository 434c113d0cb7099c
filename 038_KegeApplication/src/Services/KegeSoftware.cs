/*
 * Manages the registry of installed software. It reads and writes rows through the repository and
 * supplies the option lists an editor needs: bundled software names grouped by category, plus
 * software types and programming languages taken from enums. Lists can also be imported from a
 * .sft file, which holds Base64 text of UTF-8 XML, and mapped into DTOs. Saving treats the
 * incoming list as the complete set, so stored rows are deleted, inserted or updated to match it,
 * and their languages are reconciled one by one.
 */
using AutoMapper;
using Kege.Application.Contracts.Models.Software;
using Kege.Application.Contracts.Services;
using Kege.Domain.Shared.Entities;
using Kege.Ef;
using Kim.Extension;
using Kim.ProtocolEntities.Enums;
using Serializer = Kim.Serializer.Serializer;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace Kege.Application.Services;

internal class KegeSoftware: IKegeSoftware
{
	private readonly IRepository<KegeDbContext> _repository;
	private readonly IMapper _mapper;
	private readonly ILogger<KegeSoftware> _logger;

	public KegeSoftware(
		IRepository<KegeDbContext> repository,
		IMapper mapper,
		ILogger<KegeSoftware> logger)
	{
		_repository = repository;
		_mapper = mapper;
		_logger = logger;
	}

	/// <summary>
	/// Returns null rather than an empty DTO when no rows exist. This also keeps Max from running
	/// on an empty list. CreatedAt is the newest CreatedAt among the rows.
	/// </summary>
	public async Task<RegisteredSoftwareDto?> GetRegisteredSoftware()
	{
		var software = await GetRegisteredSoftwareRaw();
		if (software is null)
			return null;

		return new RegisteredSoftwareDto
		{
			Software = _mapper.Map<List<RegisteredSoftware>>(software),
			CreatedAt = software.Max(s => s.CreatedAt)
		};
	}
	public SoftwareSettings GetSoftwareSettings()
	{
		// Groups the embedded catalogue by Category, so each category key maps to its list of
		// entries.
		var softwareOptions = GetSoftwareOptionsFromXml()
			.GroupBy(s => s.Category)
			.ToDictionary(g => g.Key, g => g.ToList());

		return new SoftwareSettings
		{
			SoftwareOptions = softwareOptions,
			SoftwareTypeOptions = GetSoftwareTypesOptions(),
			ProgrammingLanguageOptions = GetProgrammingLanguageOptions(),
		};
	}
	public List<RegisteredSoftware> GetSoftwareListFromFile(string filePath)
	{
		try
		{
			// The extension check ignores case, so both "list.SFT" and "list.sft" pass it.
			if (!IsSftFile(filePath))
				throw new FormatException("Неверный формат файла.");

			return _mapper.Map<List<RegisteredSoftware>>(ReadSoftwareFile(filePath));
		}
		catch (Exception ex)
		{
			// Only the message is logged before the exception is rethrown unchanged to the caller.
			_logger.LogError(ex.Message);
			throw;
		}
	}
	/// <summary>
	/// Replaces the stored set with the given list in a single SaveChangesAsync call.
	/// </summary>
	public async Task SaveRegisteredSoftware(List<RegisteredSoftware> software)
	{
		await _repository.ExecuteAsync(async ctx =>
		{
			var existingSoftware = await ctx.KegeRegisteredSoftware
				.Include(s => s.ProgrammingLanguages)
				.ToListAsync();
			var incomingSoftwareId = software.Select(s => s.Id).ToHashSet();
			// Any stored row whose Id is absent from the incoming list is deleted.
			var toDelete = existingSoftware.Where(s => !incomingSoftwareId.Contains(s.Id)).ToList();
			ctx.KegeRegisteredSoftware.RemoveRange(toDelete);

			foreach (var incomingSoftware in software)
			{
				// An Id of 0 marks a new row; a null language list becomes an empty one.
				if (incomingSoftware.Id == 0)
				{
					var newSworftware = new KegeRegisteredSoftware
					{
						Name = incomingSoftware.Name,
						Version = incomingSoftware.Version,
						RegisterType = incomingSoftware.RegisterType,
						SoftwareType = incomingSoftware.SoftwareType,
						ProgrammingLanguages = incomingSoftware.ProgrammingLanguages?
							.Select(pl => new KegeProgrammingLanguage
							{
								ProgrammingLanguage = pl.Language
							})
							.ToList() ?? new List<KegeProgrammingLanguage>()
					};
					ctx.KegeRegisteredSoftware.Add(newSworftware);
				}
				else
				{
					var exSw = existingSoftware.FirstOrDefault(s => s.Id == incomingSoftware.Id);
					// A nonzero Id that matches no stored row is skipped without error.
					if (exSw is not null)
					{
						exSw.Name = incomingSoftware.Name;
						exSw.Version = incomingSoftware.Version;
						exSw.RegisterType = incomingSoftware.RegisterType;
						exSw.SoftwareType = incomingSoftware.SoftwareType;

						// Handle programming languages
						var existingLanguages = exSw.ProgrammingLanguages.ToList();
						var incomingLanguages = incomingSoftware.ProgrammingLanguages?
							.Select(pl => new KegeProgrammingLanguage
							{
								ProgrammingLanguage = pl.Language,
								SoftwareId = exSw.Id
							})
							.ToList() ?? new List<KegeProgrammingLanguage>();

						// Remove deleted languages
						foreach (var existingLang in existingLanguages)
						{
							// Languages are compared by enum value. With stored {A, B} and
							// incoming {B, C}, A is removed, C is added and B is left untouched.
							if (!incomingLanguages.Any(ul =>
								ul.ProgrammingLanguage == existingLang.ProgrammingLanguage))
							{
								ctx.KegeProgrammingLanguages.Remove(existingLang);
							}
						}

						// Add new languages
						foreach (var newLang in incomingLanguages)
						{
							if (!existingLanguages.Any(el => el.ProgrammingLanguage == newLang.ProgrammingLanguage))
							{
								exSw.ProgrammingLanguages.Add(newLang);
							}
						}
					}
				}
			}

			await ctx.SaveChangesAsync();
		});
	}

	private List<Kim.ProtocolEntities.Items.RegisteredSoftware> ReadSoftwareFile(string filePath)
	{
		try
		{
			// The whole file is read as Base64 text, which must decode to UTF-8 XML.
			var base64String = File.ReadAllText(filePath);

			var decodedString = Encoding.UTF8.GetString(Convert.FromBase64String(base64String));
			if (string.IsNullOrEmpty(decodedString))
				throw new InvalidOperationException();

			return Serializer.XSerializer.DeserializeFromStr<List<Kim.ProtocolEntities.Items.RegisteredSoftware>>(decodedString);
		}
		catch
		{
			// Every failure, including a bad extension of Base64 or an XML error, surfaces as this
			// FormatException, and the original exception is discarded.
			throw new FormatException("Неверный формат файла.");
		}
	}
	private List<Software>? GetSoftwareOptionsFromXml()
	{
		var assembly = Assembly.GetExecutingAssembly();
		var manifestResourceNames = assembly.GetManifestResourceNames();
		// Takes the first embedded resource whose name contains "Softwares.xml". Null is returned
		// when no such resource or stream exists.
		var resourceName = manifestResourceNames.FirstOrDefault(r => r.Contains("Softwares.xml"));
		if (resourceName is null)
			return null;

		using Stream? stream = assembly.GetManifestResourceStream(resourceName);

		if (stream is null)
			return null;

		using StreamReader reader = new(stream);
		using StringReader stringReader = new(reader.ReadToEnd());

		return (new XmlSerializer(typeof(Softwares)).Deserialize(stringReader) as Softwares)?.Items;
	}
	private bool IsSftFile(string filePath)
	{
		return Path.GetExtension(filePath).Equals(".sft", StringComparison.OrdinalIgnoreCase);
	}
	private List<SoftwareTypeOption> GetSoftwareTypesOptions()
	{
		// Produces one option per enum value, labelled by GetDescription, in the order
		// Enum.GetValues returns them.
		return Enum.GetValues(typeof(SoftwareTypes))
			.Cast<SoftwareTypes>()
			.Select(e => new SoftwareTypeOption
			{
				Name = e.GetDescription(),
				Value = e,
			})
			.ToList();
	}
	private List<ProgrammingLanguageOption> GetProgrammingLanguageOptions()
	{
		return Enum.GetValues(typeof(ProgrammingLanguage))
			.Cast<ProgrammingLanguage>()
			.Select(e => new ProgrammingLanguageOption
			{
				Name = e.GetDescription(),
				Value = e,
			})
			.ToList();
	}

	private async Task<List<KegeRegisteredSoftware>?> GetRegisteredSoftwareRaw()
	{
		return await _repository.ExecuteAsync(async ctx =>
		{
			// The rows are read untracked, because they are only mapped and never saved. They are
			// ordered by SoftwareType, and null stands for an empty table.
			var software = await ctx.KegeRegisteredSoftware
				.AsNoTracking()
				.Include(s => s.ProgrammingLanguages)
				.OrderBy(s => s.SoftwareType)
				.ToListAsync();
			return software.Count > 0 ? software : null;
		});
	}
}

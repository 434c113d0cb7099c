/*
 * Finds an embedded instruction file by subject code, the OVZ flag and a theme, and returns its
 * bytes, or null when no matching resource exists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Voice.Domain.Shared.Enums;
using Voice.Domain.Shared.Services;

namespace Voice.Domain.Ege.Services
{
	internal class InstructionSource : IInstructionSource
	{
		public async Task<byte[]> Get(int subjectCode, bool isOvz, InstructionTheme theme = InstructionTheme.Default)
		{
			string themeSuffix = theme switch
			{
				InstructionTheme.Light => "_light",
				InstructionTheme.Dark => "_dark",
				InstructionTheme.Default => string.Empty,
				_ => throw new ArgumentOutOfRangeException(nameof(theme), $"Unexpected theme: {theme}")
			};

			// For subject 9, OVZ and the dark theme, the mask is "Instruction09OVZ_dark";
			// requiring a dot or the end of the name after the mask keeps "Instruction09" from
			// matching the OVZ or themed files.
			string mask = $"Instruction{subjectCode:00}{(isOvz ? "OVZ" : string.Empty)}{themeSuffix}";

			var assembly = GetType().Assembly;
			// The first resource name containing the mask followed by an extension or the end of the name is used.
			var resourceName = assembly.GetManifestResourceNames()
				.FirstOrDefault(x => x.Contains(mask + ".") || x.EndsWith(mask));

			if (string.IsNullOrEmpty(resourceName))
			{
				return null;
			}

			using var stream = assembly.GetManifestResourceStream(resourceName);

			if (stream is null)
			{
				return null;
			}

			var file = new byte[stream.Length];

			await stream.ReadAsync(file, 0, (int)stream.Length);

			return file;
		}
	}
}

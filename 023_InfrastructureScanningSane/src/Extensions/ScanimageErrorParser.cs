/*
 * Turns scanimage error text into exceptions that carry user-facing messages. The text is tested
 * against the invalid-option pattern first and then the device-open pattern. Text matching neither
 * gets a generic scanner-failure message, so the method never returns normally.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace Infrastructure.Scanning.Sane.Extensions;

internal static class ScanimageErrorParser
{
	/// <summary>
	/// Captures the quoted option, which must begin with at least one dash, from either the
	/// "unrecognized option" or the "option" form, ignoring case.
	/// </summary>
	private static readonly Regex InvalidOptionRegex = new(@"scanimage:\s+(?:unrecognized option|option)\s+'(?<option>-+[^']+)'", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
	/// <summary>
	/// Matches only an open failure that ends in "Invalid argument"; the device is the non-space
	/// token before "failed:".
	/// </summary>
	private static readonly Regex DeviceNotFoundRegex = new(@"scanimage:\s+open of device\s+(?<device>\S+)\s+failed:\s+Invalid argument", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

	[DoesNotReturn]
	public static void ThrowUiError(this string scanimageMessage)
	{
		var m = InvalidOptionRegex.Match(scanimageMessage);
		if (m.Success)
		{
			var opt = m.Groups["option"].Value;
			throw new ArgumentException(
				$"Указана неправильная опция {opt}. Скорректируйте расширенные настройки сканера");
		}

		var m2 = DeviceNotFoundRegex.Match(scanimageMessage);
		if (m2.Success)
		{
			var device = m2.Groups["device"].Value;
			throw new InvalidOperationException(
				$"Настроенный сканер {device} не найден. Выполните повторную настройку сканирования");
		}

		throw new InvalidOperationException("При работе сканера произошла ошибка. Перезагрузите сканер, убедитесь, что в автоподатчике размещены документы для сканирования и выполните повторную настройку сканирования");
	}
}

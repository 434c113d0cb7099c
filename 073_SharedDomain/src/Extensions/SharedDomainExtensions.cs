using System.Text;
using System.Text.Json;

namespace Shared.Domain.Extensions
{
    public static class SharedDomainExtensions
    {
        /// <summary>
        /// Serializes the value as its runtime type, as System.Text.Json reads it back.
        /// </summary>
        public static string ToJson(this object value) => JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object));

        public static byte[] ToBytes(this string value) => Encoding.UTF8.GetBytes(value);

        /// <summary>
        /// Thirteen digits whose last one is the check digit: weights 1 and 3 alternate from the left.
        /// </summary>
        public static bool IsValidEan13(this string code)
        {
            if (code == null || code.Length != 13 || !code.All(char.IsAsciiDigit))
            {
                return false;
            }

            var sum = code.Take(12).Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum();
            return (10 - sum % 10) % 10 == code[12] - '0';
        }
    }
}

/*
 * Checks whether every word of the target appears among the source's words, ignoring case,
 * periods, commas and any parenthesised or square-bracketed parts. Words split on whitespace and
 * underscores, so source "Math (basic) test" matches target "test_MATH." because both reduce to
 * {MATH, TEST}. Blank input on either side never matches.
 */
using System.Text.RegularExpressions;

namespace Shared.Domain.Services
{
    public class KeywordMatcher : IMatcher<string>
    {
        public bool IsMatch(string source, string target)
        {
            if (string.IsNullOrWhiteSpace(source) || string.IsNullOrWhiteSpace(target))
            {
                return false;
            }

            var sourceWords = GetWords(source);
            var targetWords = GetWords(target);

            return targetWords.All(word => sourceWords.Contains(word));
        }

        private static readonly Regex BracketsRegex = new Regex(@"\([^)]*\)|\[[^\]]*\]", RegexOptions.Compiled);
        private static readonly Regex SplitRegex = new Regex(@"[\s_]+", RegexOptions.Compiled);

        private HashSet<string> GetWords(string input)
        {
            // Periods and commas are removed before splitting, so "a.b" becomes the single word
            // "AB".
            var preClean = input.Replace(".", "").Replace(",", "");
            var cleaned = BracketsRegex.Replace(preClean, "");
            return SplitRegex.Split(cleaned).Where(x => x.Length > 0).Select(x => x.ToUpperInvariant()).ToHashSet();
        }

        public string NormalizeString(string input)
        {
            return string.Join('_', GetWords(input));
        }
    }
}

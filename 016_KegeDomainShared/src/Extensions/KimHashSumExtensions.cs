/*
 * Computes the short checksum of a variant's answers that WorkstationExam writes as CheckSum. The
 * KIM number and the answers of every task are joined into one string, hashed with SHA-512, and
 * cut to a fixed-length text.
 */
using System.Security.Cryptography;
using System.Text;
using Kege.Domain.Shared.Entities;

namespace Kege.Domain.Shared.Extensions;

public static class KimHashSumExtensions
{
    /// <summary>
    /// Tasks are processed in list order, and each task must have AnswerStructure loaded.
    /// </summary>
    public static string GetAnswersHash(this List<KegeTask> tasks, string kimNumber)
    {
        var answers = new StringBuilder(kimNumber);
        foreach (var task in tasks)
        {
            var number = task.Number.ToString();
            var width = task.AnswerStructure.TableAnswWidth;
            var height = task.AnswerStructure.TableAnswHeight;
            var kimAnswers = task.KegeAnswers;
            
            if (width == 0 && height == 0)
            {
                // For a field answer only the first stored answer counts, and an empty string is
                // used when there is none.
                var answerValue = kimAnswers.FirstOrDefault()?.Value ?? string.Empty;
                answers.Append(number).Append(answerValue);
            }
            else
            {
                // Table cells are visited column by column, unlike the row-by-row JSON export.
                // Each cell appends the task number and its value, or an empty string if the cell
                // is missing, so a 2x2 table for task 3 adds "3" four times. If only one of width
                // and height is zero, the loops run zero times and the task adds nothing.
                for (var col = 0; col < width; col++)
                {
                    for (var row = 0; row < height; row++)
                    {
                        var answerValue = kimAnswers.FirstOrDefault(a => a.Column == col && a.Row == row)?.Value ?? string.Empty;
                        answers.Append(number).Append(answerValue);
                    }
                }
            }
        }
        return GetSha512Hash(answers.ToString());
    }

    public static string GetSha512Hash(string input)
    {
        using var sha512Hash = new SHA512Managed();
        var hash = sha512Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
        var sBuilder = new StringBuilder();

        foreach (var b in hash)
        {
            // Each byte is written in decimal without padding, so bytes 7 and 200 give "7200"
            // rather than fixed-width hex.
            sBuilder.Append(b.ToString());
        }

        // The digit string is cut into two-character groups joined by dashes, and an odd trailing
        // digit is dropped.
        var str = string.Join("-", Enumerable.Range(0, sBuilder.ToString().Length / 2)
            .Select(i => sBuilder.ToString().Substring(i * 2, 2)));

        // Fourteen characters make five groups, such as "72-00-15-31-04". The 64 hash bytes give
        // at least 64 digits, so the string is always long enough.
        return str[..14];
    }
}

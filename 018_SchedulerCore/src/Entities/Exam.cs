/*
 * Holds one exam entry keyed by wave code, subject code and an optional date, built either from
 * typed values or from a semicolon-separated record. Record parsing relies on the ToDate extension
 * for dates, and any failure on the required fields is rethrown as ArgumentException. Equality and
 * hashing include the date in the key and make every undated exam equal to every other undated
 * exam. The display text falls back to a selection prompt when no date is set.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Scheduler.Core.Extensions;

namespace Scheduler.Core.Entities
{
    public class Exam
    {
        public int WaveCode { get; set; }

        public int SubjectCode { get; set; }

        public DateTime? ExamDate { get; set; }

        public DateTime? AlternativeExamDate { get; set; }

        public Exam(string examDate, int subjectCode, int waveCode, DateTime? alternativeExamDate = null)
        {
            // Parses with the current culture's rules; when the text is not a date, ExamDate stays
            // null instead of failing.
            if (DateTime.TryParse(examDate, out var result))
            {
                ExamDate = result;
            }
            SubjectCode = subjectCode;
            WaveCode = waveCode;
            AlternativeExamDate = alternativeExamDate;
        }

        /// <summary>
        /// Создает экзаменв из csv строки
        /// </summary>
        /// <param name="csv">Строка вида: 2020.02.29;5;3</param>
        public Exam(string csv)
        {
            try
            {
                var data = csv.Split(';');
                // ToDate returns null for empty or unreadable text, so a bad date leaves ExamDate
                // unset, while a missing or non-numeric code field throws and is wrapped below;
                // "2020.02.29;5;3" gives 29 Feb 2020, subject 5, wave 3.
                ExamDate = data[0].ToDate();
                SubjectCode = Convert.ToInt32(data[1]);
                WaveCode = Convert.ToInt32(data[2]);
                // The fourth field is optional, and any error while reading it leaves
                // AlternativeExamDate null while keeping the rest of the record.
                if (data.Length > 3)
                {
                    try
                    {
                        AlternativeExamDate = data[3].ToDate();
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ArgumentException("В конструкторе Exam возникла ошибка при разборе csv", ex);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((Exam)obj);
        }

        protected bool Equals(Exam other)
        {

            // Two undated exams compare equal whatever their wave and subject codes, which matches
            // the zero hash below.
            if (!this.ExamDate.HasValue && !other.ExamDate.HasValue) return true;

            return this.WaveCode == other.WaveCode && SubjectCode == other.SubjectCode && ExamDate.Equals(other.ExamDate);

        }

        public override int GetHashCode()
        {
            // Every undated exam hashes to 0, which keeps hashing consistent with Equals.
            if (!this.ExamDate.HasValue) return 0;

            unchecked
            {
                var result = WaveCode;
                // With wave 3 and subject 5 this gives 3*397 = 1191, then 1191 ^ 5 = 1186, before
                // the date's hash is mixed in the same way.
                result = (result * 397) ^ SubjectCode;
                result = (result * 397) ^ ExamDate.GetHashCode();
                return result;
            }
        }


        /// <summary>
        /// Графическое представление дня с датой экзамена (если дата не задана то выводится выберите дату)
        /// </summary>
        /// <returns></returns>
        public string ExamNameString()
        {
            if (!this.ExamDate.HasValue) return "Выберите дату...";

            // The dots are literal in this custom format, so 29 Feb 2020 shows as 29.02.2020 in
            // any culture.
            return this.ExamDate.Value.ToString("dd.MM.yyyy");
        }


        public override string ToString()
        {
            return ExamNameString();
        }
    }
}

/*
 * Represents a wave with a numeric code and a name, created from values or from a two-field
 * semicolon record. A code of -1 marks the placeholder, which is displayed as a selection prompt.
 * Equality and hashing cover both the code and the name.
 */
using System;

namespace Scheduler.Core.Entities
{
    public class Wave
    {
        public int WaveCode { get; set; }

        public string WaveName { get; set; }

        public Wave(int code, string name)
        {
            WaveCode = code;
            WaveName = name;
        }

        public Wave(string csv)
        {
            try
            {
                var data = csv.Split(';');
                // Fields after the name are ignored; a missing name or a non-numeric code is
                // wrapped as ArgumentException.
                WaveCode = Convert.ToInt32(data[0]);
                WaveName = data[1];
            }
            catch (Exception ex)
            {
                throw new ArgumentException("В конструкторе Wave возникла ошибка при разборе csv", ex);
            }
        }

        public string WaveNameString()
        {
            if (WaveCode == -1) return "Выберите этап...";

            return WaveName;
        }

        public override string ToString()
        {
            return WaveNameString();
        }


        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((Wave)obj);
        }
               
        protected bool Equals(Wave other)
        {
            // Names compare ordinally and case-sensitively, and two null names count as equal.
            return WaveCode == other.WaveCode && string.Equals(WaveName, other.WaveName);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null name contributes 0, so code 2 with no name hashes to 794.
                return (WaveCode * 397) ^ (WaveName != null ? WaveName.GetHashCode() : 0);
            }
        }
    }
}

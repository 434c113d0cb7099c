/*
 * Represents a region by numeric code and name, created from values or from a semicolon record;
 * its display text substitutes a selection prompt when the name is missing.
 */
using System;

namespace Scheduler.Core.Entities
{
    public class Region
    {
        public int RegionCode { get; set; }

        public string RegionName { get; set; }

        public Region(int regionCode, string regionName)
        {
            RegionCode = regionCode;
            RegionName = regionName;
        }

        public Region(string csv)
        {
            try
            {
                // Only the first two fields are read and any extra fields are ignored; a missing
                // name or a non-numeric code is wrapped in ArgumentException.
                var data = csv.Split(';');
                RegionCode = Convert.ToInt32(data[0]);
                RegionName = data[1];
            }
            catch (Exception ex)
            {
                throw new ArgumentException("В конструкторе Region возникла ошибка при разборе csv", ex);
            }
        }

        /// <summary>
        /// Графическое имя региона (если имя региона не задано то выводится выберите регион)
        /// </summary>
        /// <returns></returns>
        public string RegionNameString ()
        {
            // A null or empty name shows the prompt whatever the code is.
            if (string.IsNullOrEmpty(this.RegionName)) return "Выберите регион...";

            return this.RegionName;
        }


        public override string ToString()
        {
            return RegionNameString();
        }
    }
}

/*
 * Entity for the station's codes in Stations: RegionCode typed as StationRegion and stored as an
 * integer, plus MsuCode, Code and ComputerNumber. No other table references it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExamManagement.Domain.Shared.Enums;

namespace ExamManagement.Domain.Shared.Entities
{
    public class Station
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public StationRegion RegionCode { get; set; }
        public int MsuCode { get; set; }
        public int Code { get; set; }
        public int ComputerNumber { get; set; }
    }
}

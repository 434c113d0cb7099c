/*
 * Entity for one piece of equipment in Equipments. EquipmentType is stored as the enum's integer,
 * and ChangeDate is required.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExamManagement.Domain.Shared.Enums;

namespace ExamManagement.Domain.Shared.Entities
{
    public class Equipment
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public EquipmentType EquipmentType { get; set; }
        public string Name { get; set; }
        public string SysName { get; set; }
        public string Manufacture { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// Nullable, so a row can carry no volume; the value is stored as REAL.
        /// </summary>
        public double? Volume { get; set; }
        public DateTime ChangeDate { get; set; }
    }
}

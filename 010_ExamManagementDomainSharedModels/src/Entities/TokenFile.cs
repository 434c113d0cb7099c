/*
 * Entity behind the Tokens table. It holds the region and station codes, the file name and the
 * file's bytes in Data, which may be null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExamManagement.Domain.Shared.Entities
{
    public class TokenFile
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int RegionCode { get; set; }
        public int StationCode { get; set; }
        public string FileName { get; set; }
        public byte[] Data { get; set; }
    }
}

using ExamManagement.Domain.Shared.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Audio.Domain.Shared.Entities
{
    public class Playback
    {
        /// <summary>
        /// Id воспроизведения.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// Id экзамена для КЗМ.
        /// </summary>
        public int ExamModuleId { get; set; }

        /// <summary>
        /// Имя файла.
        /// </summary>
        [Required]
        public string FileName { get; set; } = null!;

        /// <summary>
        /// Время первого воспроизведения.
        /// </summary>
        public DateTime? FirstPlaybackTime { get; set; }

        /// <summary>
        /// Время последнего воспроизведения.
        /// </summary>
        public DateTime? LastPlaybackTime { get; set; }

        /// <summary>
        /// Время остановки воспроизведения.
        /// </summary>
        public DateTime? StopPlaybackTime { get; set; }

        /// <summary>
        /// Id экзамена для КЗМ.
        /// </summary>
        [ForeignKey("ExamModuleId")]
        public ExamModule ExamModule { get; set; } = null!;
    }
}

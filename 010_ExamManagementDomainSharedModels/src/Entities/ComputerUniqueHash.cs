using System;
using System.ComponentModel.DataAnnotations;

namespace ExamManagement.Domain.Shared.Entities
{
    /// <summary>
    /// One row whose random Id, created on first use, gives the computer's hash.
    /// </summary>
    public class ComputerUniqueHash
    {
        [Key]
        public Guid Id { get; set; }
    }
}

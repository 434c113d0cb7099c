/*
 * Exception with a fixed Russian message naming the package file.
 */
using System;

namespace ExamManagement.Domain.Shared.Exceptions
{
    public class WrongRegionException : Exception
    {
        public WrongRegionException(string fileName)
            : base($"Код региона пакета {fileName} не соответствует реквизитам станции.")
        {
        }
    }
}

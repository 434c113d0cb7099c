/*
 * Describes a subject by code, name, subject kind and blank set kind. It can be built from values
 * or from a four-field semicolon record, and protobuf-net serializes it through its public
 * properties. Identity covers the code and both kinds but not the name. A code of -1 marks the
 * placeholder, which is shown as a selection prompt.
 */
using Scheduler.Core.Enums;
using System;
using ProtoBuf;

namespace Scheduler.Core.Entities
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class Subject
    {
        public int SubjectCode { get; set; }

        public string SubjectName { get; set; }

        public SubjectType SubjectType { get; set; }

        public BlankSetType BlankSetType { get; set; }

        /// <summary>
        /// The parameterless constructor lets the serializer create an instance before it fills the
        /// public properties.
        /// </summary>
        public Subject ()
        {

        }

        public Subject(int code, string name, SubjectType subjectType, BlankSetType blankSetType)
        {
            SubjectCode = code;
            SubjectName = name;
            SubjectType = subjectType;
            BlankSetType = blankSetType;
        }

        /// <summary>
        /// Создает предмет из csv строки
        /// </summary>
        /// <param name="csv">Строка вида: 5;Английский язык;Print;Other</param>
        public Subject(string csv)
        {
            try
            {
                var data = csv.Split(';');
                SubjectCode = Convert.ToInt32(data[0]);
                SubjectName = data[1];
                // Enum names match case-insensitively, so "print" yields Print; an unknown name
                // throws and is wrapped below.
                SubjectType = (SubjectType)Enum.Parse(typeof(SubjectType), data[2], true);
                BlankSetType = (BlankSetType)Enum.Parse(typeof(BlankSetType), data[3], true);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("В конструкторе Subject возникла ошибка при разборе csv", ex);
            }
        }

        /// <summary>
        /// Графическое имя предмета (если предмет не выбран то выводится выберите предмет)
        /// </summary>
        /// <returns></returns>
        public string SubjectNameString()
        {
            if (SubjectCode == -1) return "Выберите предмет...";

            // The code is padded to two digits, so code 5 with name X displays as "05 - X".
            return $"{SubjectCode:00} - {SubjectName}";
        }


        public override string ToString()
        {
            return SubjectNameString();
        }


        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((Subject)obj);
        }

        protected bool Equals(Subject other)
        {
            // The name is left out, so two subjects that differ only in name are equal.
            return SubjectCode == other.SubjectCode && SubjectType == other.SubjectType && BlankSetType == other.BlankSetType;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the 397 multiply-and-xor mix, applied to code, subject kind and blank set
                // kind in that order.
                var hashCode = (int)SubjectCode;
                hashCode = (hashCode * 397) ^ (int)SubjectType;
                hashCode = (hashCode * 397) ^ (int)BlankSetType;
                return hashCode;
            }
        }
    }
}

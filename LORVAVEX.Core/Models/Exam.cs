/*
 * Abstract base for exams that MEF exports together with every subclass through InheritedExport.
 * Subclasses supply the ID, names, level and a per-student maximum. A static helper maps a school
 * type to an exam level. GetExitScoreTrait turns level, ID and scale into a trait key. Equality
 * and hashing rest on ID alone.
 */
using System;
using System.ComponentModel.Composition;

namespace LORVAVEX.Core.Models
{
    [InheritedExport]
    public abstract class Exam : IExam
    {
        public enum ExamLevel
        {
            /// <summary>
            /// Undefined has no case in GetExitScoreTrait or GetKey, so both throw for it.
            /// </summary>
            Sp, Gim, Mat, Obut, Undefined
        }

        [System.ComponentModel.Localizable(false)]
        public abstract string ID { get; }

        public abstract string ShortName { get; }
        public abstract string LongName { get; }
        public abstract ExamLevel Level { get; }
        public abstract int GetMax(Student student);

        public static ExamLevel ExamLevelFromSchoolType(SchoolType schoolType)
        {
            switch (schoolType)
            {
                // Unknown falls back to Gim, the same result as Gimnazjum.
                case SchoolType.Unknown:
                    {
                        return ExamLevel.Gim;
                    }

                case SchoolType.Podstawowa:
                    {
                        return ExamLevel.Sp;
                    }

                case SchoolType.Gimnazjum:
                    {
                        return ExamLevel.Gim;
                    }

                case SchoolType.Liceum:
                    {
                        return ExamLevel.Mat;
                    }

                case SchoolType.Technikum:
                    {
                        return ExamLevel.Mat;
                    }

                // Any SchoolType value without a case above throws here.
                default:
                    {
                        throw new ArgumentOutOfRangeException("schoolType");
                    }
            }
        }

        /// <summary>
        /// By default the range spans 0 to Int32.MaxValue unless a subclass narrows it.
        /// </summary>
        public virtual int FromYear { get { return 0; } }
        public virtual int ToYear { get { return Int32.MaxValue; } }

        public string GetExitScoreTrait([System.ComponentModel.Localizable(false)] string scale, string additionalMatLevel = "")
        {
            // A null or empty scale becomes "raw", so a Mat exam with ID "pol", additionalMatLevel
            // "_r" and no scale yields "mat.score.pol_r@raw".
            if (String.IsNullOrEmpty(scale))
            {
                scale = "raw";
            }

            switch (Level)
            {
                // Obut and Sp keys leave out the ID, and additionalMatLevel is appended only for
                // Mat.
                case ExamLevel.Obut:
                    {
                        return "obut.score.obut" + '@' + scale;
                    }
                case ExamLevel.Sp:
                    {
                        return "sp.score" + '@' + scale;
                    }
                case ExamLevel.Gim:
                    {
                        return "gim.score" + '.' + ID + '@' + scale;
                    }
                case ExamLevel.Mat:
                    {
                        return "mat.score" + '.' + ID + additionalMatLevel + '@' + scale;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException();
                    }
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The check accepts any Exam subclass, so exams of different subclasses with the same
            // ID compare equal.
            if (!(obj is Exam)) return false;
            return String.Equals(((Exam)obj).ID, ID);
        }

        public override int GetHashCode()
        {
            // A null ID hashes to 0, which matches Equals, where two null IDs are equal.
            return (ID != null ? ID.GetHashCode() : 0);
        }

        public override string ToString()
        {
            return ShortName;
        }

        /// <summary>
        /// Rank is 0 unless a subclass overrides it.
        /// </summary>
        public virtual int Rank { get { return 0; } }
    }
}

/*
 * Describes the whole exam as an Exam subclass with fixed identifiers, all years allowed and the
 * Obut level. Its maximum score for a student is the sum of the mathematics and Polish part
 * maximums for that student.
 */
using LORVAVEX.Core.Models;

namespace LORVAVEX.Modules.SP.OBUT.Exams
{
    public class OBUTExam : Exam
    {
        public override string ID
        {
            get { return "obut"; }
        }

        public override string ShortName
        {
            get { return "OBUT"; }
        }

        public override string LongName
        {
            get { return "Ogólnopolskie Badanie Umiejętności Trzecioklasistów"; }
        }

        public override int FromYear
        {
            get { return 0; } // All years
        }

        public override ExamLevel Level
        {
            get { return ExamLevel.Obut; }
        }

        public override int GetMax(Student student)
        {
            return new OBUTMatExam().GetMax(student) + new OBUTPolExam().GetMax(student);
        }
    }
}

/*
 * Describes the "gh" exam at Gim level with rank 9. Its maximum score depends on the student's
 * school year and, from 2012 on, is built from the two part exams.
 */
using System ;
using LORVAVEX.Core.Models ;
using LORVAVEX.Modules.Gimnazjum.Common.Properties ;

namespace LORVAVEX.Modules.Gimnazjum.Common.Exams
{
	public class GHExam : Exam
	{
		public override string ID
		{
			get { return "gh" ; }
		}

		public override string ShortName
		{
			get { return Resources.GHExam_ShortName_GH ; }
		}

		public override string LongName
		{
			get { return Resources.GHExam_LongName_Egzamin_gimnazjalny__część_humanistyczna ; }
		}

		public override ExamLevel Level
		{
			get { return ExamLevel.Gim ; }
		}

		public override int GetMax(Student student)
		{
			var schoolType = student.School.Type;
			var gim = schoolType == SchoolType.Gimnazjum;
			// Gimnazjum students are dated by EndYear and others by StartYear. A year before 2012
			// gives a fixed 50; otherwise the result is the GHH maximum plus the GHP maximum.
			var year = gim ? student.SchoolYear.EndYear : student.SchoolYear.StartYear;
			if (year < 2012)
				return 50;
			return new GHHExam().GetMax(student) + new GHPExam().GetMax(student);
		}

		public override int Rank
		{
			get { return 9 ; }
		}
	}
}

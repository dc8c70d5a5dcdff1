/*
 * Describes the "gm-m" exam, offered from 2012 at Gim level. Its maximum score is not fixed but is
 * read per year from a normal-scale table in the model registry.
 */
using System ;
using LORVAVEX.Core.Models ;
using LORVAVEX.Core.Services ;
using Microsoft.Practices.ServiceLocation ;
using LORVAVEX.Modules.Gimnazjum.Common.Properties ;

namespace LORVAVEX.Modules.Gimnazjum.Common.Exams
{
	public class GMMExam : Exam
	{
		public override string ID
		{
			get { return "gm-m" ; }
		}

		public override string ShortName
		{
			get { return Resources.GMMExam_ShortName_GM_M ; }
		}

		public override string LongName
		{
			get { return Resources.GMMExam_LongName_Egzamin_gimnazjalny__matematyka ; }
		}

		public override int FromYear
		{
			get { return 2012 ; }
		}

		public override ExamLevel Level
		{
			get { return ExamLevel.Gim ; }
		}

		public override int GetMax(Student student)
		{
			var schoolType = student.School.Type;
			var gim = schoolType == SchoolType.Gimnazjum;
			// The year is EndYear for Gimnazjum students. Others use their "mat.gim_year" value
			// when set, or else StartYear.
			var year = gim ? student.SchoolYear.EndYear : (student ["mat.gim_year"] ?? student.SchoolYear.StartYear);
			var registry = ServiceLocator.Current.GetInstance<IModelRegistry>();
			// The key looks like "gim.gm-m.100/15.2013". A missing table gives -1.
			if (!registry.Exists ("gim.gm-m.100/15." + year))
				return -1;
			// The maximum is the table length minus one, so a 31-entry table gives 30.
			return registry.Get<double[]>("gim.gm-m.100/15." + year).Length - 1;
		}
	}
}

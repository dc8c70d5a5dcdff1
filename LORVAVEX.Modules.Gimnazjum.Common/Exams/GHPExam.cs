/*
 * Describes the "gh-p" exam, level Gim from 2012, and derives its maximum score per student from a
 * year-specific array held in the model registry.
 */
using System;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Modules.Gimnazjum.Common.Properties;
using LORVAVEX.Core.Services;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Gimnazjum.Common.Exams
{
	public class GHPExam : Exam
	{
		public override string ID
		{
			get { return "gh-p"; }
		}

		public override string ShortName
		{
			get { return Resources.GHPExam_ShortName_GH_P; }
		}

		public override string LongName
		{
			get { return Resources.GHPExam_LongName_Egzamin_gimnazjalny__język_polski; }
		}

		public override int FromYear
		{
			get { return 2012; }
		}

		public override ExamLevel Level
		{
			get { return ExamLevel.Gim; }
		}

		public override int GetMax(Student student)
		{
			// The year is the end year for a Gimnazjum school and the start year for any other
			// school type.
			int gimYear = student.School.Type == SchoolType.Gimnazjum
				? student.SchoolYear.EndYear
				: student.SchoolYear.StartYear;

			var modelRegistry = ServiceLocator.Current.GetInstance<IModelRegistry>();
			// Without an array for that year the method returns -1; otherwise an array of 31
			// entries yields 30.
			if (!modelRegistry.Exists(String.Concat("gim.gh-p.100/15.", gimYear)))
			{
				return -1;
			}

			return modelRegistry.Get<double[]>(String.Concat("gim.gh-p.100/15.", gimYear)).Length - 1;
		}
	}
}

/*
 * Describes the "gh-h" exam, available from 2012 at level Gim, with localized names; GetMax reads
 * the highest score from a per-year array in the model registry.
 */
using System;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Modules.Gimnazjum.Common.Properties;
using LORVAVEX.Core.Services;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Gimnazjum.Common.Exams
{
	public class GHHExam : Exam
	{
		public override string ID
		{
			get { return "gh-h"; }
		}

		public override string ShortName
		{
			get { return Resources.GHHExam_ShortName_GH_H; }
		}

		public override string LongName
		{
			get { return Resources.GHHExam_LongName_Egzamin_gimnazjalny__historia_i_wiedza_o_społeczeństwie; }
		}

		public override int GetMax(Student student)
		{
			// Gimnazjum students use the school year's end year, everyone else its start year, to
			// pick the registry key.
			int gimYear = student.School.Type == SchoolType.Gimnazjum
				? student.SchoolYear.EndYear
				: student.SchoolYear.StartYear;

			var modelRegistry = ServiceLocator.Current.GetInstance<IModelRegistry>();
			if (!modelRegistry.Exists(String.Concat("gim.gh-h.100/15.", gimYear)))
			{
				return -1;
			}

			// An array of 41 entries gives 40; a missing key returns -1 instead.
			return modelRegistry.Get<double[]>(String.Concat("gim.gh-h.100/15.", gimYear)).Length - 1;
		}

		public override int FromYear
		{
			get { return 2012; }
		}

		public override ExamLevel Level
		{
			get { return ExamLevel.Gim; }
		}
	}
}

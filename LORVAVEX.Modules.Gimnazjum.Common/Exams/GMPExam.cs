/*
 * Describes the "gm-p" exam, level Gim from 2012; GetMax looks up a per-year array in the model
 * registry and returns its last index as the maximum score.
 */
using System;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Modules.Gimnazjum.Common.Properties;
using LORVAVEX.Core.Services;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Gimnazjum.Common.Exams
{
	public class GMPExam : Exam
	{
		public override string ID
		{
			get { return "gm-p"; }
		}

		public override string ShortName
		{
			get { return Resources.GMPExam_ShortName_GM_P; }
		}

		public override string LongName
		{
			get { return Resources.GMPExam_LongName_Egzamin_gimnazjalny__przedmioty_przyrodnicze; }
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
			// Outside Gimnazjum the student's "mat.gim_year" value wins when non-null, else the
			// start year; the value is boxed so String.Concat turns whichever one it is into text
			// for the key.
			object gimYear = student.School.Type == SchoolType.Gimnazjum
				? (object)student.SchoolYear.EndYear
				: student["mat.gim_year"] ?? student.SchoolYear.StartYear;

			var modelRegistry = ServiceLocator.Current.GetInstance<IModelRegistry>();
			// Returns -1 when that key is absent.
			if (!modelRegistry.Exists(String.Concat("gim.gm-p.100/15.", gimYear)))
			{
				return -1;
			}

			return modelRegistry.Get<double[]>(String.Concat("gim.gm-p.100/15.", gimYear)).Length - 1;
		}
	}
}

/*
 * Computes the indicator either from two per-student score delegates or, through the exam-based
 * overload, from ActualScore and PredictedScore. PredictedScore finds the student's entry year and
 * checks it against the school's curriculum duration. It then takes the prediction table and
 * corrections from Models, reads the table at the raw entry score, and passes the result to
 * ApplyCorrections for the sex and dyslexia adjustments. A missing input makes that student's
 * score null, so the student drops out of the mean, and an issue is sent through ReportDataIssue.
 * Models and IssueCallback are the only shared state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LORVAVEX.Common.Properties;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using Microsoft.Practices.ServiceLocation;
using LORVAVEX.Core;

namespace LORVAVEX.Common.Processor
{
    /// <summary>
    /// Computes the LORVAVEX indicator for a group: the mean of actual minus predicted scores, with 90%
    /// and 95% interval half-widths. Data problems go to IssueCallback instead of stopping the
    /// calculation.
    /// </summary>
    public class LORVAVEXProcessor
    {
        public LORVAVEXProcessor()
        {
            // Models starts as a new ModelHelpers and can be replaced through its setter.
            // PredictedScore reads it on every call.
            Models = new ModelHelpers();
        }

        public ModelHelpers Models { get; set; }

        /// <summary>
        /// Every DataIssue from ReportDataIssue comes here. When this is null, issues are dropped
        /// and the calculation runs just the same.
        /// </summary>
        public Action<Issue> IssueCallback { get; set; }

        /// <summary>
        /// Groups smaller than this still get results, but an InsufficientHeadcount issue is
        /// reported.
        /// </summary>
        private const int RecommendedMinStudentCount = 10;

        /// <summary>
        /// The actual-score delegate runs before the predicted one for each student. A null from
        /// either delegate drops that student, and Count says how many students remain.
        /// </summary>
        public ProcessingResult ProcessGroup(IStudentGroup group, Func<Student, double?> studentScore, Func<Student, double?> studentPredictedScore)
        {
            // This check sits outside the try, so an empty group throws to the caller instead of
            // returning null. Students is enumerated up to three times, so its contents must stay
            // the same between enumerations.
            if (!@group.Students.Any())
                throw new InvalidOperationException("There must be more than one student to perform LORVAVEX calculation.");

            try
            {
                if (@group.Students.Count() < RecommendedMinStudentCount)
                {
                    // For example, a group of 7 students gets this issue, and the calculation
                    // still goes on.
                    ReportDataIssue(string.Format(Resources.LORVAVEXProcessor_ProcessGroup_Wskaźnik_LORVAVEX_liczony_dla_grup_poniżej__0__uczniów_jest_uznawany_za_niemiarodajny_, RecommendedMinStudentCount), DataIssue.IssueCodes.InsufficientHeadcount, group: group);
                }

                var studentsList = @group.Students.ToList();
                // Both delegates are evaluated even when the first one returns null. Nullable
                // subtraction then gives null, so one student can raise issues from both sides.
                // Residuals keep the order of group.Students.
                var residuals = studentsList
                    .Select(s => studentScore(s) - studentPredictedScore(s))
                    .Where(residual => residual != null)
                    .Cast<double>()
                    .ToList();

                // Welford's method computation of variance and arithmetic average
                // https://en.wikipedia.org/wiki/Algorithms_for_calculating_variance#Online_algorithm

                double mean = 0.0;
                // m2 accumulates the sum of squared deviations from the running mean.
                double m2 = 0.0;
                double variance = 0.0;
                int k = 0;

                foreach (var x in residuals)
                {
                    k++;
                    double delta = x - mean;
                    mean = mean + delta / k;
                    // This uses the already updated mean. For residuals 1 and 3: the first step
                    // gives mean 1 and m2 0. The second step has delta 2, gives mean 2, and m2 = 2
                    // * (3 - 2) = 2.
                    m2 = m2 + delta * (x - mean);
                }

                // With zero or one residual the variance stays 0, so both intervals are 0. With
                // zero residuals LORVAVEX is also 0.
                if (1 < k)
                {
                    // Dividing by (k-1)*k gives the sample variance divided by k, the squared
                    // standard error of the mean. For 1 and 3 that is 2 / (1 * 2) = 1, so Ci90 =
                    // 1.64 and Ci95 = 1.96 around a mean of 2.
                    variance = m2 / ((k - 1) * k);
                }
                return new ProcessingResult
                {
                    LORVAVEX = mean,
                    Ci90 = 1.64 * Math.Sqrt(variance),
                    Ci95 = 1.96 * Math.Sqrt(variance),
                    Residuals = residuals,
                    Count = k
                };
            }
            catch (InvalidOperationException)
            {
                // Any InvalidOperationException inside the try becomes a null result, including
                // one thrown by the delegates or by IssueCallback. Other exception types
                // propagate.
                return null;
            }
        }

        /// <summary>
        /// Wyznacza wartość przewidywaną dla danego ucznia.
        /// </summary>
        /// <param name="s">Uczeń</param>
        /// <param name="exam">Wymagane dla GIM, MAT</param>
        /// <param name="scale">Skala nowa/skala stara</param>
        /// <returns>Wynik przewidywany dla ucznia lub null, jeżeli nie ma zbioru referencyjnego</returns>
        public double? PredictedScore(Student s, Exam exam, [Localizable(false)] string scale, IStudentGroup group)
        {
            // rok pisania egzaminu, do ewentualnego znalezienia wyniku prognozowanego
            var entryYearTrait = GetEntryYearTrait(exam);
            // The entry score trait key depends only on the exam level.
            var entryScoreTrait = EntryScoreTrait(exam);

            int entryYear;

            // 2016-04-08: Jeśli nie ma cechy określającej z którego roku, to wtedy używamy zawsze ubiegłego roku
            if (entryYearTrait != null)
            {
                var entryYearTraitValue = (int?)s[entryYearTrait];
                // A missing year value ends the prediction here without reporting an issue, unlike
                // the other missing inputs below.
                if (entryYearTraitValue == null)
                {
                    // brak roku uznajemy za brak wyniku
                    return null;
                }
                entryYear = (int)entryYearTraitValue;
            }
            else
            {
                // With no year trait, as for Sp and Undefined, the entry year is three years
                // before the school year ends. The check below then passes only when
                // CurriculumDuration is 2 or 3.
                entryYear = s.SchoolYear.EndYear - 3;
            }

            // The gap from entry year to school year end must be CurriculumDuration or one more.
            // With a duration of 3 and an end year of 2015, entry years 2011 and 2012 pass and
            // 2013 fails.
            if (s.SchoolYear.EndYear - entryYear > (s.School.CurriculumDuration + 1) ||
                s.SchoolYear.EndYear - entryYear < s.School.CurriculumDuration)
            {
                // One exam-name resource is used for the Mat level and the other for every other
                // level.
                var examName = exam.Level == Exam.ExamLevel.Mat ?
                    Resources.LORVAVEXProcessor_PredictedScore_egzaminu_gimnazjalnego : 
                    Resources.LORVAVEXProcessor_PredictedScore_sprawdzianu;
                // The issue is attached to the student's class and is reported again for each
                // failing student.
                ReportDataIssue(string.Format(Resources.LORVAVEXProcessor_PredictedScore_Rok_pisania__0__niektórych_uczniów_jest_nieprawidłowy__, examName), DataIssue.IssueCodes.InvalidEntryYear, source: s.Class, group: group);
                return null;
            }

            // Both lookups use the same five keys. The predicted scores are an array indexed by
            // raw entry score, and the corrections are nullable.
            var predictedScores = Models.PredictedScores(
                entryYear,
                s.SchoolYear.EndYear,
                exam,
                scale,
                s.School.Type);

            var corrections = Models.Corrections(
                entryYear,
                s.SchoolYear.EndYear,
                exam,
                scale,
                s.School.Type);

            if (predictedScores == null || corrections == null)
            {
                // For school years ending before 2012, the student is dropped without an issue.
                if (s.Class.SchoolYear.EndYear >= 2012)
                {
                    ReportDataIssue(string.Format(Resources.Graph_CheckAndRaise2012ScaleIssue_Model_LORVAVEX_dla_rocznika_jest_niedostępny, s.Class.SchoolYear.EndYear), DataIssue.IssueCodes.NoRawModel, source: s.Class.SchoolYear, group: group);
                }
                return null;
            }

            // тут берем скор в зависимости от гимназия или нет
            var scoreTraitData = TraitUtils.NumericTrait(s, entryScoreTrait);
            if (scoreTraitData == null)
            {
                // The trait name comes from the class's own TraitRegistry, while VerifyTraits
                // resolves the global one.
                ReportDataIssue(string.Format(Resources.LORVAVEXProcessor_PredictedScore__0__nie_jest_podany_dla_niektórych_uczniów___0__jest_potrzebny_do_analizy_LORVAVEX_, s.Class.TraitRegistry[entryScoreTrait].Name), DataIssue.IssueCodes.EntryResultMissing, source: s.Class, group: group);
                return null;
            }
            var score = (double)scoreTraitData;
            // The raw entry score indexes the prediction table after truncation, so 23.7 reads
            // predictedScores[23]. A score at or past the table length predicts 0.
            double predictedScore = score >= predictedScores.Length ? 0 : predictedScores[(int)score];

            // The null check above guarantees that corrections has a value here.
            return ApplyCorrections(s, corrections.Value, predictedScore, group);
        }
        /// <summary>
        /// Maps the exam level to the key of the earlier stage's raw score trait. Undefined gives
        /// null, and values outside the enum throw.
        /// </summary>
        private static string EntryScoreTrait(Exam exam)
        {
            switch (exam.Level)
            {
                case Exam.ExamLevel.Undefined:
                    return null;
                case Exam.ExamLevel.Sp:
                    return "obut.score.obut@raw";
                case Exam.ExamLevel.Gim:
                    return "sp.score@raw";
                case Exam.ExamLevel.Mat:
                    return "gim.score.gmp@raw";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only the Gim and Mat levels have a trait that holds the entry year. A null here sends
        /// PredictedScore to the three-year default.
        /// </summary>
        private static string GetEntryYearTrait(Exam exam)
        {
            switch (exam.Level)
            {
                case Exam.ExamLevel.Undefined:
                    return null;
                case Exam.ExamLevel.Sp:
                    return null;
                case Exam.ExamLevel.Gim:
                    return "gim.sp_year";
                case Exam.ExamLevel.Mat:
                    return "mat.gim_year";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Oblicza LORVAVEX dla grupy uczniów.
        /// </summary>
        /// <param name="group">Grupa uczniów</param>
        /// <param name="exam">Rodzaj egzaminu (gimnazjum, matura)</param>
        /// <param name="scale">Skala (domyślnie NewScale)</param>
        /// <returns>Lista wyników dla poszczególnych uczniów</returns>
        public virtual ProcessingResult ProcessGroup(IStudentGroup group, Exam exam, string scale)
        {
            // Being virtual, this method lets a subclass replace the whole exam-based calculation.
            // Issues are raised per student, so one group can report the same message many times.
            return ProcessGroup(group, s => ActualScore(s, exam, scale, group), s => PredictedScore(s, exam, scale, group));
        }

        /// <summary>
        /// Zwraca wynik ucznia do szkoły, matury
        /// </summary>
        /// <param name="s">Obiekt ucznia</param>
        /// <param name="exam">Poziom egzaminu</param>
        /// <param name="scale">Skala</param>
        /// <returns>Wynik ucznia, null jeżeli w danych nie ma potrzebnych parametrów</returns>
        private double? ActualScore(Student s, Exam exam, string scale, IStudentGroup group)
        {
            //szukam cechy z odpowiednim wynikiem
            var actualScore = TraitUtils.NumericTrait(s, exam.GetExitScoreTrait(scale, ""));
            // The exit score trait key comes from the exam and the scale, with an empty third
            // argument. A missing value reports ExitResultMissing against the class and drops the
            // student.
            if (actualScore == null)
            {
                ReportDataIssue(string.Format(Resources.ResultDistributionGraphPanel_GenerateNoGimResultIssue_Wynik_egzaminu__0__nie_jest_podany, exam.ShortName), DataIssue.IssueCodes.ExitResultMissing, s.Class, group);

                return null;
            }

            return actualScore;
        }

        public double ApplyCorrections(Student s, Corrections corrections, double predictedScore, IStudentGroup group)
        {
            // A student with no School is treated as Gimnazjum.
            var schoolType = s.School == null ? SchoolType.Gimnazjum : s.School.Type;
            // This chooses the entry and exit dyslexia trait keys. Podstawowa has no entry trait,
            // and Liceum and Technikum share the same keys. Any other school type throws.
            switch (schoolType)
            {
                case SchoolType.Podstawowa:
                    return ApplyCorrections(s, corrections, predictedScore, group, null, "sp.dyslexia");
                case SchoolType.Gimnazjum:
                    return ApplyCorrections(s, corrections, predictedScore, group, "sp.dyslexia", "gim.dyslexia");
                case SchoolType.Liceum:
                case SchoolType.Technikum:
                    return ApplyCorrections(s, corrections, predictedScore, group, "gim.dyslexia", "mat.dyslexia");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        [Localizable(false)]
        public double ApplyCorrections(Student s, Corrections corrections, double predictedScore, IStudentGroup group, string entryDyslexia, [Localizable(false)] string exitDyslexia)
        {
            // VerifyTraits skips a null key, such as the missing entry trait for Podstawowa. It
            // only reports missing traits, and the code below then treats missing values as not
            // female and not dyslexic.
            VerifyTraits(s, new[] { "common.student_sex", exitDyslexia, entryDyslexia }, group);

            var studentSex = (StudentSex?)s["common.student_sex"];
            // Only K adds the Female correction. Null or any other value leaves the score
            // unchanged.
            if (studentSex == StudentSex.K)
            {
                predictedScore += corrections.Female;
            }

            var exitDyslexiaTraitValue = (bool?)s[exitDyslexia];
            if (exitDyslexiaTraitValue ?? false)
            {
                predictedScore += corrections.DyslexiaExit;
            }

            if (entryDyslexia != null)
            {
                var entryDyslexiaTraitValue = (bool?)s[entryDyslexia];
                if (entryDyslexiaTraitValue ?? false)
                {
                    predictedScore += corrections.DyslexiaEntry;
                }
            }

            // DyslexiaBoth comes on top of the two separate dyslexia corrections. With predicted
            // 20, Female 1, DyslexiaExit 2, DyslexiaEntry 3 and DyslexiaBoth -1, a female student
            // with both flags gets 25.
            if ((bool?)s[exitDyslexia] == true && entryDyslexia != null && (bool?)s[entryDyslexia] == true)
            {
                predictedScore += corrections.DyslexiaBoth;
            }
            return predictedScore;
        }

        private void VerifyTraits(Student student, IEnumerable<string> traits, IStudentGroup group)
        {
            ITraitRegistry registry = null;
            // The global registry is resolved lazily, only once a trait is found missing. Each
            // missing trait gives its own issue, which carries the trait key.
            foreach (var trait in traits.Where(trait => trait != null && student[trait] == null))
            {
                if (registry == null)
                {
                    registry = ServiceLocator.Current.GetInstance<ITraitRegistry>();
                }
                var traitName = registry[trait].Name;
                ReportDataIssue(string.Format(Resources.LORVAVEXProcessor_VerifyTraits_Cecha___0___nie_jest_podana_dla_niektórych_uczniów__Te_dane_są_niezbędne_dla_poprawnego_obliczenia_wskaźnika_LORVAVEX_, traitName), DataIssue.IssueCodes.TraitMissing, student.Class, group, trait);
            }
        }

        public void ReportDataIssue(string message, DataIssue.IssueCodes code, IStudentSource source = null, IStudentGroup group = null, string trait = null)
        {
            if (IssueCallback == null)
                return;

            // Actions is always null. Container and Group stay null when the caller passes none.
            var issue = new DataIssue
            {
                Message = message,
                Actions = null,
                Container = source,
                Group = group,
                Code = code,
                Trait = trait
            };
            IssueCallback(issue);
        }
    }
}

/*
 * Supplies, as an exported ITraitProvider, four student traits (code, name, an integer lp and
 * sex), one grouping that splits students by the sex trait, and one trait category. The three
 * public lists are built together by Init on first access to any of them, so the traits list and
 * the grouping hold the same sex trait instance. The sex trait's parser turns raw text into
 * StudentSex values, and SexGrouping reads those values back from each student to split a group
 * into K, M and, where needed, unset members.
 */
using LORVAVEX.Common.Properties;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace LORVAVEX.Common
{
    [System.ComponentModel.Composition.Export(typeof(ITraitProvider))]
    public class CommonTraits : ITraitProvider
    {
        /// <summary>
        /// Filled only by Init, together with _traits and _categories; a null here means Init has
        /// not run yet.
        /// </summary>
        private IList<IStudentGrouping> _groupings;
        private IList<ITrait> _traits;
        /// <summary>
        /// The same instance sits in the traits list and is the key SexGrouping passes to each
        /// student's indexer.
        /// </summary>
        private IStaticTrait _sexTrait;

        [DataContract]
        public class SexGrouping : IStudentGrouping
        {
            /// <summary>
            /// Serialized under the member name SexTrait, so renaming the field does not change the
            /// stored name.
            /// </summary>
            [DataMember(Name="SexTrait")]
            readonly IStaticTrait _sex;

            public SexGrouping(IStaticTrait sex)
            {
                _sex = sex;
            }

            public IEnumerable<SchoolType> AllowedSchoolTypes
            {
                get
                {
                    return null;
                }
            }

            /// <summary>
            /// Yields the K group and the M group on every call, even when empty, and a third group
            /// only when some students have no sex value. A student with a non-null value other
            /// than K or M lands in no group, and a value that is not a StudentSex makes the cast
            /// throw.
            /// </summary>
            public IEnumerable<IStudentGroup> Group(IStudentGroup students, bool shortDescriptions)
            {
                // Students is a deferred Where over the source, so it is re-evaluated on each
                // enumeration, while StudentCount is counted once when this group is yielded.
                // Source is null unless the input is a SourceStudentGroup.
                yield return new SimpleStudentGroup
                                 {
                                     Label = shortDescriptions ? "K" : Resources.SexGrouping_Group_Dziewczeta2,
                                     Description = String.Format(Resources.SexGrouping_Group_Dziewczeta, students.Label),
                                     GuidName = Resources.SexGrouping_Group_Dziewczeta2,
                                     Students = students.Students.Where(s => s[_sex] != null && ((StudentSex)s[_sex]) == StudentSex.K),
                                     StudentCount = students.Students.Count(s => s[_sex] != null && ((StudentSex)s[_sex]) == StudentSex.K),
                                     Source = students as SourceStudentGroup
                                 };

                yield return new SimpleStudentGroup
                                 {
                                     Label = shortDescriptions ? "M" : Resources.SexGrouping_Group_Chłopcy,
                                     Description = String.Format(Resources.SexGrouping_Group__0_Chlopcy, students.Label),
                                     GuidName = Resources.SexGrouping_Group_Chłopcy,
                                     Students = students.Students.Where(s => s[_sex] != null && ((StudentSex)s[_sex]) == StudentSex.M),
                                     StudentCount = students.Students.Count(s => s[_sex] != null && ((StudentSex)s[_sex]) == StudentSex.M),
                                     Source = students as SourceStudentGroup
                                 };

                // Materialized with ToList so the Any check, Students and StudentCount all see one
                // snapshot; for example, 3 of 30 students without a value give a group of 3.
                var other = students.Students.Where(s => s[_sex] == null).ToList();
                if (other.Any())
                    yield return new SimpleStudentGroup
                                     {
                                         Label = Resources.SexGrouping_Group_Pozostałe,
                                         Description = students.Label + Resources.SexGrouping_Group____Pozostałe,
                                         GuidName = Resources.SexGrouping_Group_Pozostałe,
                                         Students = other,
                                         StudentCount = other.Count(),
                                         Source = students as SourceStudentGroup
                                     };
            }

            public string Name
            {
                get
                {
                    return _sex.Name;
                }
            }

            public IEnumerable<ITrait> RequiredTraits
            {
                get
                {
                    yield return _sex;
                }
            }
        }

        private IList<TraitCategory> _categories;

        public IList<ITrait> Traits
        {
            get
            {
                // The first call to any of the three getters runs Init, which fills all three
                // lists at once, so the other getters then skip it.
                if (_traits == null)
                {
                    Init();
                }
                return _traits;
            }
        }

        public IList<IStudentGrouping> Groupings
        {
            get
            {
                if (_groupings == null)
                {
                    Init();
                }
                return _groupings;
            }
        }

        public IEnumerable<TraitCategory> Categories
        {
            get
            {
                if (_categories == null)
                {
                    Init();
                }
                return _categories;
            }
        }

        private static IStaticTrait CreateSexTrait()
        {
            return new StaticTrait
            {
                ID = "common.student_sex",
                Name = Resources.CommonTraits_CreateSexTrait_Plec,
                ValueType = typeof(StudentSex),
                Parser = (string input, out object output, Student context) =>
                {
                    // Matching ignores case, so "f" becomes "F" and maps to K. Spaces are not
                    // trimmed, so " M" fails.
                    input = input.ToUpperInvariant();
                    // Stays null for any unmatched text, which makes the method return false; the
                    // student context is not used.
                    output = null;
                    if (input == "0")
                        output = StudentSex.M;
                    if (input == "1")
                        output = StudentSex.K;
                    if (input == "M")
                        output = StudentSex.M;
                    if (input == "K")
                        output = StudentSex.K;
                    // F is a third spelling of the K value next to K and 1, while M and 0 give M.
                    if (input == "F")
                        output = StudentSex.K;
                    return output != null;
                }
            };
        }

        private void Init()
        {
            // Created first so that one instance goes into both the traits list and the
            // SexGrouping.
            _sexTrait = CreateSexTrait();

            _traits = new List<ITrait>
                          {
                              StaticTrait.CreateTextTrait("common.student_code", Resources.CommonTraits_Init_Kod_Ucznia),
                              StaticTrait.CreateTextTrait("common.student_name", Resources.CommonTraits_Init_Imie),
                              StaticTrait.CreateIntTrait("common.lp", Resources.CommonTraits_Init_LP, 1, null),
                              _sexTrait,
                          };

            _groupings = new List<IStudentGrouping>
                             {
                                 new SexGrouping(_sexTrait)
                             };

            _categories = new List<TraitCategory>
                              {
                                  new TraitCategory
                                      {
                                          // Matches the prefix shared by the IDs of all four
                                          // traits above.
                                          IDPrefix = "common.",
                                          Name = Resources.CommonTraits_Init_Dane_ucznia
                                      }
                              };
        }
    }
}

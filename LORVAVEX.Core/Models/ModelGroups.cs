/*
 * Offers a fixed set of student groupings through an MEF export as an ITraitProvider, with no
 * traits or categories. Each nested grouping splits an IStudentGroup in one of two ways. When the
 * input is a project, school, school year or class, it walks that hierarchy. Otherwise it groups
 * the students by a key and wraps each bucket in a SimpleStudentGroup. Most results are deferred
 * LINQ queries, so the hierarchy and students are read when the caller enumerates them, not when
 * Group is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.Serialization;
using LORVAVEX.Core;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Properties;

namespace LORVAVEX.Core.Models
{
    [Export(typeof(ITraitProvider))]
    public class ModelGroups : ITraitProvider
    {
        /// <summary>
        /// Nothing here adds to this list, so Traits is empty but still writable.
        /// </summary>
        private readonly List<ITrait> _traits = new List<ITrait>();
        /// <summary>
        /// Null until Groupings is first read.
        /// </summary>
        private List<IStudentGrouping> _groupings;

        public IList<ITrait> Traits
        {
            get { return _traits; }
        }

        /// <summary>
        /// Built on first read and then reused, so all callers share the same grouping instances,
        /// in the order class, school year, school, none.
        /// </summary>
        public IList<IStudentGrouping> Groupings
        {
            get
            {
                if (_groupings == null)
                {
                    _groupings = CreateTraitGroupings();
                }
                return _groupings;
            }
        }

        public IEnumerable<TraitCategory> Categories
        {
            get { return Enumerable.Empty<TraitCategory>(); }
        }

        private static List<IStudentGrouping> CreateTraitGroupings()
        {
            return new List<IStudentGrouping> {
                new ClassGrouping(),
                new SchoolYearGrouping(),
                new SchoolGrouping(),
                new NoGrouping()
            };
        }

        [DataContract]
        public class ClassGrouping : IStudentGrouping
        {
            public IEnumerable<SchoolType> AllowedSchoolTypes
            {
                get
                {
                    return null; // meaning allowed to all
                }
            }

            public IEnumerable<IStudentGroup> Group(IStudentGroup students, bool shortDescriptions)
            {
                // For hierarchy inputs the result is the existing Class objects, not new groups: a
                // Project yields every class of every school, ordered by school name, then year
                // end, then symbol.
                if (students is Project)
                {
                    return (from school in (students as Project).Schools
                            from schoolYear in school.SchoolYears
                            from cls in schoolYear.Classes
                            orderby cls.School.DisplayName, cls.SchoolYear.EndYear, cls.Symbol
                            select cls);
                }
                if (students is School)
                {
                    return (from schoolYear in (students as School).SchoolYears
                            from cls in schoolYear.Classes
                            orderby cls.SchoolYear.EndYear, cls.Symbol
                            select cls);
                }
                if (students is SchoolYear)
                {
                    return (from cls in (students as SchoolYear).Classes
                            orderby cls.Symbol
                            select cls);
                }
                // A single class is already one group, so it is returned alone.
                if (students is Class)
                {
                    return new List<IStudentGroup>
                               {
                                   students
                               };
                }
                // choose label depending on preference
                Func<Class, string> classLabel = @class => shortDescriptions ? @class.Symbol + "" : @class.Label;
                // GuidName always uses the full label, so it stays the same whichever label style
                // shortDescriptions picks; Symbol + "" turns the symbol into text for the short
                // label.
                Func<Class, string> classGuidName = @class => @class.Label;

                // Any other input is split by each student's Class, giving one SimpleStudentGroup
                // per distinct class, ordered by symbol. Source keeps the input when it is a
                // SourceStudentGroup and is null otherwise. Unlike the school and school-year
                // groupings, this one does not unwrap a SourceStudentGroup first.
                return from @group in
                           from student in students.Students
                           group student by student.Class
                           into g
                           orderby g.Key.Symbol
                           select g
                       select new SimpleStudentGroup
                       {
                           Students = @group,
                           Label = classLabel(@group.Key),
                           GuidName = classGuidName(@group.Key),
                           Description = @group.Key.Description,
                           StudentCount = @group.Count(),
                           Source = students as SourceStudentGroup
                       };
            }

            public string Name
            {
                // Read from resources on every access, unlike the other groupings, which cache
                // their names in static fields.
                get { return Resources.ClassGrouping_Name_Klasa; }
            }

            public IEnumerable<ITrait> RequiredTraits
            {
                get { return Enumerable.Empty<ITrait>(); }
            }
        }

        [DataContract]
        public class NoGrouping : IStudentGrouping
        {
            /// <summary>
            /// Read once when the type is initialised, so a later change of resource culture does
            /// not change this name.
            /// </summary>
            private static readonly string DontGroup = Resources.DontGroup;

            public IEnumerable<SchoolType> AllowedSchoolTypes
            {
                get
                {
                    return null; // meaning allowed to all
                }
            }

            public IEnumerable<IStudentGroup> Group(IStudentGroup students, bool shortDescriptions)
            {
                // The input is passed through as the only group; as an iterator, nothing runs
                // until the result is enumerated.
                yield return students;
            }

            public string Name
            {
                get { return DontGroup; }
            }

            public IEnumerable<ITrait> RequiredTraits
            {
                get { return Enumerable.Empty<ITrait>(); }
            }
        }

        [DataContract]
        public class SchoolGrouping : IStudentGrouping
        {
            private static readonly string SchoolStr = Resources.School;

            public IEnumerable<SchoolType> AllowedSchoolTypes
            {
                get
                {
                    return null; // meaning allowed to all
                }
            }

            public IEnumerable<IStudentGroup> Group(IStudentGroup students, bool shortDescriptions)
            {
                IStudentGroup sourceGroup;
                // A SourceStudentGroup is replaced by its Source before grouping; the explicit
                // cast throws InvalidCastException if that Source is not an IStudentGroup.
                if (students is SourceStudentGroup)
                {
                    sourceGroup = (IStudentGroup)(students as SourceStudentGroup).Source;
                }
                else
                {
                    sourceGroup = students;
                }

                // A project yields its schools ordered by display name.
                if (sourceGroup is Project)
                {
                    var project = sourceGroup as Project;
                    return from school in project.Schools
                           orderby school.DisplayName
                           select school;
                }
                // Any other IStudentSource is returned as its own single group.
                if (sourceGroup is IStudentSource)
                {
                    return new List<IStudentGroup>
                               {
                                   sourceGroup
                               };
                }

                // Otherwise students are bucketed by School. The label is always the school's
                // Label, shortDescriptions is not used and GuidName is left unset. Source holds
                // the original input, not the unwrapped one.
                return from grp in
                           from student in sourceGroup.Students
                           group student by student.School
                           into g
                           orderby g.Key.DisplayName
                           select g
                       select new SimpleStudentGroup
                       {
                           Students = grp,
                           Label = grp.Key.Label,
                           Description = grp.Key.Description,
                           StudentCount = grp.Count(),
                           Source = students as SourceStudentGroup
                       };
            }

            public string Name
            {
                get { return SchoolStr; }
            }

            public IEnumerable<ITrait> RequiredTraits
            {
                get { return Enumerable.Empty<ITrait>(); }
            }
        }

        [DataContract]
        public class SchoolYearGrouping : IStudentGrouping
        {
            private static readonly string SchoolYear = Resources.SchoolYear;

            public IEnumerable<SchoolType> AllowedSchoolTypes
            {
                get
                {
                    return null; // meaning allowed to all
                }
            }

            public IEnumerable<IStudentGroup> Group(IStudentGroup students, bool shortDescriptions)
            {
                IStudentGroup sourceGroup;
                // Same unwrapping as in SchoolGrouping: a SourceStudentGroup is replaced by its
                // Source.
                if (students is SourceStudentGroup)
                {
                    sourceGroup = (IStudentGroup)(students as SourceStudentGroup).Source;
                }
                else
                {
                    sourceGroup = students;
                }

                if (sourceGroup is Project)
                {
                    // The school years of all schools are merged into one sequence ordered by
                    // EndYear; years with the same EndYear keep their source order, because LINQ
                    // orderby is stable.
                    return from school in (sourceGroup as Project).Schools
                           from schoolYear in school.SchoolYears
                           orderby schoolYear.EndYear
                           select schoolYear;
                }
                if (sourceGroup is School)
                {
                    return from schoolYear in (sourceGroup as School).SchoolYears
                           orderby schoolYear.EndYear
                           select schoolYear;
                }
                // A school year or a single class cannot be split by year, so either one is
                // returned as its own group.
                if (sourceGroup is SchoolYear)
                {
                    return new List<IStudentGroup>
                               {
                                   sourceGroup
                               };
                }
                if (sourceGroup is Class)
                {
                    return new List<IStudentGroup>
                               {
                                   sourceGroup
                               };
                }
                // choose label depending on preference
                Func<SchoolYear, string> yearLabel = schoolYear => shortDescriptions ? schoolYear.EndYear + "" : schoolYear.Label;
                // With shortDescriptions the label is just EndYear as text; GuidName always uses
                // the full Label.
                Func<SchoolYear, string> yearGuidName = schoolYear => schoolYear.Label;

                // Students are bucketed by their SchoolYear, ordered by EndYear.
                return from grp in
                           from student in sourceGroup.Students
                           group student by student.SchoolYear
                           into g
                           orderby g.Key.EndYear
                           select g
                       select new SimpleStudentGroup
                       {
                           Students = grp,
                           Label = yearLabel(grp.Key),
                           GuidName = yearGuidName(grp.Key),
                           Description = grp.Key.Description,
                           StudentCount = grp.Count(),
                           Source = students as SourceStudentGroup
                       };
            }

            public string Name
            {
                get { return SchoolYear; }
            }

            public IEnumerable<ITrait> RequiredTraits
            {
                get { return Enumerable.Empty<ITrait>(); }
            }
        }
    }
}

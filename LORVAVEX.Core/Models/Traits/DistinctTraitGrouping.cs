/*
 * Splits a student group into one labelled subgroup per distinct value of a single trait, ordered
 * by the text form of each value. The constructor prepares an enum item list when the trait's
 * value type is an enum. Group calls KeyString to turn each value into a label: null becomes the
 * NoData text, a static trait formats its own value, an enum value maps to its item text, and
 * anything else uses ToString. DescriptionString appends the parent group's label and the trait
 * name to that label.
 */
namespace LORVAVEX.Core.Models.Traits
{
    using System.Linq;
    using System.Runtime.Serialization;
    using EnumTools;
    using Properties;

    [DataContract]
    public class DistinctTraitGrouping :  IStudentGrouping
    {
        [DataMember(Name = "Trait")]
        private readonly ITrait _trait;

        private static readonly string NoData = Resources.NoData;
        private static readonly string GroupingDescFormat = Resources.GroupingDescriptionFormat;

        private EnumItemList _enumItemList;

        public DistinctTraitGrouping(ITrait trait)
        {
            _trait = trait;

            if (_trait.ValueType != null && _trait.ValueType.IsEnum)
            {
                _enumItemList = new EnumItemList(_trait.ValueType);
            }
        }

        #region IStudentGrouping implementation
        public System.Collections.Generic.IEnumerable<SchoolType> AllowedSchoolTypes
        {
            get { return null; }
        }

        public System.Collections.Generic.IEnumerable<IStudentGroup> Group(IStudentGroup students, bool shortDescriptions)
        {
            // Values are matched with default equality, then sorted by ordinal-free string
            // concatenation: a null key becomes "" and sorts first, and numeric keys sort as text,
            // so 10 comes before 9. Source is null when the input is not a SourceStudentGroup.
            return students.Students.GroupBy(s => s[_trait])
                .OrderBy(g => "" + g.Key)
                .Select(g => new SimpleStudentGroup
                {
                    Description = DescriptionString(g, students, _trait),
                    Students = g,
                    Label = KeyString(g, students, _trait),
                    GuidName = KeyString(g, students, _trait),
                    StudentCount = g.Count(),
                    Source = students as SourceStudentGroup
                }).ToList();
        }

        public string Name
        {
            get
            {
                return _trait.Name;
            }
        }

        #endregion IStudentGrouping implementation

        public System.Collections.Generic.IEnumerable<ITrait> RequiredTraits
        {
            get
            {
                // Yields exactly one trait, the one whose values Group reads.
                yield return _trait;
            }
        }

        #region Private functions

        private string KeyString(System.Linq.IGrouping<object, Student> group, IStudentGroup parent, ITrait trait)
        {
            // Null keys get the NoData label before any formatter sees them.
            if (group.Key == null)
            {
                return NoData;
            }

            // A static trait's own formatting takes precedence over the enum item text.
            var staticTrait = trait as IStaticTrait;
            if (staticTrait != null)
            {
                return staticTrait.Format(group.Key);
            }

            if (_enumItemList != null)
            {
                return _enumItemList.FindItemByValue(group.Key).Text;
            }

            return group.Key.ToString();
        }

        private string DescriptionString(System.Linq.IGrouping<object, Student> group, IStudentGroup parent, ITrait trait)
        {
            // The format string receives the parent label as {0} and the trait name as {1}, placed
            // after the key label.
            return KeyString(group, parent, trait) + string.Format(GroupingDescFormat, parent.Label, trait.Name);
        }

        #endregion Private functions
    }
}

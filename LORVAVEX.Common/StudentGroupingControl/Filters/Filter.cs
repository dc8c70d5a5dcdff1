/*
 * A serializable student filter that tests one trait of a Student against a stored value. Setting
 * Trait clears the value. Setting ValueExact also fills the display string Value, using an enum
 * member's Description when it has one. Predicate chooses between a substring test and an ordered
 * comparison by looking up SelectedOperation in Operation's tables.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Common.StudentGroupingControl.Filters
{
    [DataContract]
    public class Filter : AbstractFilter
    {
        [DataMember(Name = "Trait")]
        private ITrait _trait;

        [DataMember(Name = "ValueExact")]
        private IComparable _value;

        public IComparable ValueExact
        {
            get { return _value; }
            set
            {
                if (_value == value)
                {
                    return;
                }

                _value = value;
                OnPropertyChanged("ValueExact");

                // A null value clears Value as well; otherwise Value is the value's ToString text,
                // which is replaced below for enums.
                if (value == null)
                {
                    Value = null;
                    return;
                }

                Value = value.ToString();

                if (value.GetType().IsEnum)
                {
                    Value = GetDescription((Enum) value);
                }
            }
        }

        public ITrait Trait
        {
            get { return _trait; }
            set
            {
                if (_trait == value)
                {
                    return;
                }

                _trait = value;
                OnPropertyChanged("Trait");
                TraitName = value != null ? value.Name : null;
                // A new trait clears the old value, and through it Value.
                ValueExact = null;
            }
        }

        public Filter(ITrait trait, string operation, IComparable value, bool exclude)
        {
            Exclude = exclude;
            SelectedOperation = operation;
            // Trait is set before ValueExact because the Trait setter nulls the value, so the
            // reverse order would lose it.
            Trait = trait;
            ValueExact = value;
        }

        public static string GetDescription(Enum value)
        {
            var fieldInformation = value.GetType().GetField(value.ToString());
            var attribute = Attribute.GetCustomAttribute(fieldInformation,
                                                         typeof(DescriptionAttribute)) as DescriptionAttribute;

            return attribute != null ? attribute.Description : value.ToString();
        }

        public override bool Predicate(Student s)
        {
            // A student with no value for the trait passes when Exclude is false and fails when it
            // is true.
            if (!Exclude && s[_trait] == null)
            {
                return true;
            }

            if (s[_trait] == null)
            {
                return false;
            }

            if (Operation.SetOperations.ContainsKey(SelectedOperation))
            {
                string org = s[_trait] as string;
                var val = _value as string;

                if (org == null || val == null)
                {
                    return false;
                }
                // SetOperations maps an operation to the outcome it expects: org "abc" with val
                // "b" gives contains true, which passes only if that entry is true.
                var contains = org.Contains(val);
                return contains == Operation.SetOperations[SelectedOperation];
            }

            if (Operation.ComparisonOperations.ContainsKey(SelectedOperation))
            {
                // Strings compare ordinally, ignoring case; other values use the student value's
                // CompareTo. The table entry turns the sign into a result, e.g. 5 against 3 gives
                // a positive number.
                var value = _value is string ? string.Compare(s[_trait] as string, (string)_value, StringComparison.OrdinalIgnoreCase) : ((IComparable)s[_trait]).CompareTo(_value);
                return Operation.ComparisonOperations[SelectedOperation](value);
            }

            throw new NotSupportedException("Unknown operation in filter!");
        }

        public override object Clone()
        {
            // A shallow copy, so the clone shares the same trait and value objects.
            return MemberwiseClone();
        }
    }
}

/*
 * Pairs a value with a display alias: ToString returns Alias, while equality and hash code look
 * only at Value, so two items with the same value but different aliases are equal.
 */
using System;

namespace LORVAVEX.Core.Utils
{
    public class AliasedItem<T> : ICloneable
    {
        public T Value { get; set; }
        public string Alias { get; set; }
        public override string ToString()
        {
            return Alias;
        }

        public bool Equals(AliasedItem<T> other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.Value, Value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match, so an instance of a derived class never equals an AliasedItem<T>.
            if (obj.GetType() != typeof(AliasedItem<T>)) return false;
            return Equals((AliasedItem<T>)obj);
        }

        public override int GetHashCode()
        {
            return Value == null ? 0 : Value.GetHashCode();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Shallow copy: a reference-type Value is shared by the original and the clone.
        /// </summary>
        public AliasedItem<T> Clone()
        {
            return (AliasedItem<T>) MemberwiseClone();
        }
    }
}

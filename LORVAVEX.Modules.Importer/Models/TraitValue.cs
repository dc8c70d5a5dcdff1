namespace LORVAVEX.Modules.Importer.Models
{
    /// <summary>
    /// A read-only pair of a trait and the cell value read for it.
    /// </summary>
    internal class TraitValue<T1, T2>
    {
        public TraitValue(T1 trait, T2 value)
        {
            Trait = trait;
            Value = value;
        }

        public T1 Trait { get; private set; }

        public T2 Value { get; private set; }
    }
}

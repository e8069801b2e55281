namespace ZenbeTra.Models
{
    /// <summary>
    /// A value with its display text, for lists of choices (durations, stream types).
    /// </summary>
    public class ValueContainer<T>
    {
        public T Value { get; set; }

        public string Name { get; set; }

        public override string ToString() => Name;
    }
}

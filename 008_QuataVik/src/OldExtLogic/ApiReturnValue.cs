namespace QuataVik.OldExtLogic
{
/// <summary>
/// Obalový objekt pro návratové hodnoty z Api.
/// </summary>
/// <typeparam name="T"></typeparam>
    public class ApiReturnValue<T>
    {
        /// <summary>
        /// Proběhlo operace v pořádku
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// Text s informací co se stalo
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Návratová data
        /// </summary>
        public T Data { get; set; }
    }
}

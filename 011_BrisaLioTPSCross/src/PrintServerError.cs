/*
 * Wraps one error message, set at construction and read-only afterwards.
 */
namespace BrisaLio.TPS.Cross {
    public class PrintServerError {
        public PrintServerError(string error) {
            this.Error = error;
        }

        public string Error { get; private set; }
    }
}

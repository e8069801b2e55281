using System.Collections.Generic;
using System.Linq;
using iTextSharp.text.pdf;

namespace QuataVik.Legacy.Sign
{
    /// <summary>
    /// Allocates unique PDF signature field names for the historical legacy sign workflow.
    /// </summary>
    internal sealed class LegacyPdfContractSignatureFieldNameAllocator
    {
        /// <summary>
        /// The counter is kept across calls on the same instance, so names keep rising and are not
        /// reused even after a name is skipped.
        /// </summary>
        private int _nextCounter = 1;

        internal string Allocate(PdfReader pdfReader)
        {
            return Allocate(pdfReader.AcroFields.GetSignatureNames().ToList());
        }

        /// <summary>
        /// Skips any candidate already present. For example, if Signature_c_1 exists, a fresh
        /// allocator returns Signature_c_2 and moves the counter to 3.
        /// </summary>
        internal string Allocate(IReadOnlyCollection<string> existingFieldNames)
        {
            string candidate;
            do
            {
                candidate = $"Signature_c_{_nextCounter++}";
            }
            while (existingFieldNames.Contains(candidate));

            return candidate;
        }
    }
}

using System.Text;

namespace QuataVik.Services;

/// <summary>Guesses the code page of legacy text bytes.</summary>
internal static class TextCodePageDetector
{
    internal readonly record struct Detection;
}

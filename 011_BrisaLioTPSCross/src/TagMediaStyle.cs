using System;

namespace BrisaLio.TPS.Cross {
    /// <summary>
    /// Tag media layouts, listed by count from single to quad.
    /// </summary>
    public enum TagMediaStyle {
        Single,
        Double,
        Triple,
        Quad,
        // The same styles under the names their callers use (tags per body: 1 to 4).
        PeelAndStickIndividual = Single,
        PeelAndStickPair = Double,
        PeelAndStickWithIndividual = Triple,
        PeelAndStickWithDoubleIndividual = Quad,
    }
}

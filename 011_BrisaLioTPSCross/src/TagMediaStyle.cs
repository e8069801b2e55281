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
    }
}

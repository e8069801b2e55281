/*
 * Declares an empty public class with no members in this namespace.
 */
namespace BrisaLio.TPS.Cross {

    public class CrossConstant {
    }
}

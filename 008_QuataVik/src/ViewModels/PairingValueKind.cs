/*
 * Five pairing value states; Plain is 0, the default for fields that are not set.
 */
namespace QuataVik.ViewModels;

public enum PairingValueKind
{
    Plain,
    Possible,
    Matched,
    Missing,
    NotCompared
}

namespace IxdeTro.CustomXml
{
    /// <summary>
    ///   The namespace context of a node's ancestors that a canonicalizable node is written with
    ///   (<see cref="ICanonicalizableNode"/>, copied from System.Security.Cryptography.Xml, where this
    ///   type is internal). Nothing here canonicalizes through it, so it holds no members.
    /// </summary>
    internal abstract class AncestralNamespaceContextManager
    {
    }
}

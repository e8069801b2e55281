using System.IO;
using System.Security.Cryptography;

namespace IxdeTro.CustomXml
{
    /// <summary>
    ///    Canonicalizable nodes in the XML document model support this interface used by the Canonicalization algorithm.
    /// </summary>
    internal interface ICanonicalizableNode
    {
      /// <summary>
      ///   Determines if the node is a part of the node-set passed to C14N algorithm.
      /// </summary>
      bool IsInNodeSet { get; set; }

      /// <summary>
      ///   Writes the node as raw unicode octets without any modification.
      /// </summary>
      void Write(Stream outStream, DocPosition docPos, AncestralNamespaceContextManager anc);

      /// <summary>
      ///   Writes the node as raw unicode octets after running checks and modificaitons
      ///   specified in the C14N algorithm.
      /// </summary>
      void WriteHash(HashAlgorithm hash, DocPosition docPos, AncestralNamespaceContextManager anc);
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.Handles;
using NativeLibs.Interfaces.Enums;
using IxdeTro.Extensions;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces.Enums;

namespace IxdeTro.Helper
{
    /// <summary>XML-DSig pieces shared by the XML and SOAP signers and verifiers.</summary>
    internal static class SignatureHelper
    {
        private const string DsNamespace = "http://www.w3.org/2000/09/xmldsig#";

        /// <summary>XML-DSig signature and digest method URIs for a hash ALG_ID.</summary>
        public static (string sigAlgOid, string hashAlgOid) GetAlgoMethod(int hashAlgorithm) => hashAlgorithm switch
        {
            0x8021 => ("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-256",
                "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-256"),
            0x8022 => ("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-512",
                "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-512"),
            _ => ("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102001-gostr3411",
                "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr3411")
        };

        /// <summary>The hash algorithm OID of a hash ALG_ID (for time-stamp requests).</summary>
        public static string GetDerAlgIdByGostId(int hashAlgorithm) => hashAlgorithm switch
        {
            0x8021 => "1.2.643.7.1.1.2.2",
            0x8022 => "1.2.643.7.1.1.2.3",
            _ => "1.2.643.2.2.9"
        };

        /// <summary>Hashes the canonical SignedInfo and signs the hash with the provider's exchange key.</summary>
        public static byte[] CalculateSignature(IElraVo api, SafeHashHandle hash, byte[] canonicalSignedInfo,
            ICryptoLoggerAdapter logger)
        {
            if (!api.CryptHashData(hash, canonicalSignedInfo, canonicalSignedInfo.Length, 0))
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptHashDataError,
                    "Ошибка хеширования SignedInfo", api.GetLastError), logger);

            var size = 0;
            if (!api.CryptSignHash(hash, CryptKeySpec.AT_KEYEXCHANGE, null, CryptSignAndVerifyHashFlags.None, null, ref size))
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.SNoPrivateKeyFoundForSigning,
                    "Ошибка при подписи хеша", api.GetLastError), logger);
            var signature = new byte[size];
            if (!api.CryptSignHash(hash, CryptKeySpec.AT_KEYEXCHANGE, null, CryptSignAndVerifyHashFlags.None, signature, ref size))
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.SNoPrivateKeyFoundForSigning,
                    "Ошибка при подписи хеша", api.GetLastError), logger);
            return signature;
        }

        /// <summary>
        /// Writes the element as a standalone document, with the namespace declarations it inherits
        /// from its ancestors, and returns the prefixes of those inherited declarations.
        /// </summary>
        public static string PrepareElementForTransform(XElement element, XmlDocType docType, Stream output)
        {
            var copy = new XElement(element);
            var inherited = new List<string>();
            foreach (var ancestor in element.Ancestors())
            {
                foreach (var attribute in ancestor.Attributes().Where(a => a.IsNamespaceDeclaration))
                {
                    var name = attribute.Name.Namespace == XNamespace.None ? attribute.Name : attribute.Name;
                    if (copy.Attribute(name) != null) continue;
                    copy.Add(new XAttribute(name, attribute.Value));
                    inherited.Add(attribute.Name.Namespace == XNamespace.None ? "#default" : attribute.Name.LocalName);
                }
            }

            using (var writer = XmlWriter.Create(output, new XmlWriterSettings
                   { OmitXmlDeclaration = true, Encoding = new System.Text.UTF8Encoding(false), CloseOutput = false }))
            {
                copy.Save(writer);
            }

            output.Position = 0;
            return string.Join(" ", inherited);
        }

        /// <summary>The document's root element, prepared as in the element form.</summary>
        public static string PrepareElementForTransform(Stream xmlContent, XmlDocType docType, Stream output)
        {
            xmlContent.Position = 0;
            var document = LoadDocument(xmlContent);
            RemoveSignature(document);
            xmlContent.Position = 0;
            return PrepareElementForTransform(document.Root!, docType, output);
        }

        /// <summary>The SOAP element carrying the given Id (any namespace), prepared as in the element form.</summary>
        public static string PrepareSoapElementForTransform(Stream xmlContent, string id, Stream output)
        {
            xmlContent.Position = 0;
            var document = LoadDocument(xmlContent);
            xmlContent.Position = 0;
            var element = document.Descendants()
                .FirstOrDefault(e => e.Attributes().Any(a => a.Name.LocalName == "Id" && a.Value == id));
            if (element == null)
                throw new TxArgumentException($"Элемент с идентификатором [{id}] не найден");
            return PrepareElementForTransform(element, XmlDocType.Soap, output);
        }

        /// <summary>
        /// Canonical form of the prepared element: inclusive C14N for XAdES, exclusive C14N for the
        /// others. The result is in memory, or in a temporary file of the helper when one is given.
        /// </summary>
        public static Stream MakeCanonicalTransform(Stream prepared, string prefixes, XmlDocType docType,
            TempFileHelper tempFileHelper)
        {
            prepared.Position = 0;
            var document = new XmlDocument { PreserveWhitespace = true };
            document.Load(prepared);
            Transform transform = docType == XmlDocType.Xades
                ? new XmlDsigC14NTransform()
                : new XmlDsigExcC14NTransform();
            transform.LoadInput(document);
            using var canonical = (Stream)transform.GetOutput(typeof(Stream));
            var output = tempFileHelper?.MakeTempStream() ?? new MemoryStream();
            canonical.CopyTo(output);
            output.Position = 0;
            return output;
        }

        /// <summary>Exclusive canonical form of a standalone node.</summary>
        public static MemoryStream MakeCanonicalTransform(Stream node)
        {
            var result = new MemoryStream();
            using var transformed = MakeCanonicalTransform(node, string.Empty, XmlDocType.Soap, null);
            transformed.CopyTo(result);
            result.Position = 0;
            return result;
        }

        /// <summary>Adds to the node the namespace declarations of the root that the node does not declare.</summary>
        public static XElement FixupNamespaceNodesXades(XElement root, XElement node)
        {
            var copy = new XElement(node);
            if (root == null) return copy;
            foreach (var attribute in root.Attributes().Where(a => a.IsNamespaceDeclaration))
            {
                if (copy.Attribute(attribute.Name) == null)
                    copy.Add(new XAttribute(attribute.Name, attribute.Value));
            }

            return copy;
        }

        /// <summary>Removes the enveloped ds:Signature elements of the document.</summary>
        public static void RemoveSignature(XDocument document)
        {
            document.Descendants(XName.Get("Signature", DsNamespace)).ToList().ForEach(e => e.Remove());
        }

        /// <summary>Copies the document without the elements of the given local name.</summary>
        public static void RemoveXmlNode(Stream source, Stream destination, string localName,
            ICryptoLoggerAdapter logger, CancellationToken cancellationToken = default)
        {
            cancellationToken.Check(logger);
            source.Position = 0;
            var document = LoadDocument(source);
            document.Descendants().Where(e => e.Name.LocalName == localName).ToList().ForEach(e => e.Remove());
            cancellationToken.Check(logger);
            document.Save(destination, SaveOptions.DisableFormatting);
        }

        private static XDocument LoadDocument(Stream stream)
        {
            using var reader = XmlReader.Create(new StreamReader(stream, System.Text.Encoding.UTF8, true, 1024, true));
            return XDocument.Load(reader, LoadOptions.PreserveWhitespace);
        }
    }
}

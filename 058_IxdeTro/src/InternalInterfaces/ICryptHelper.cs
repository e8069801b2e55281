/*
 * Declares the native cryptography helpers the encryptors depend on. These cover whole-stream
 * PKCS#7 encryption against an already acquired provider handle, certificate checks and context
 * creation on native pointers, and streamed CryptMsg processing. They also cover session-key
 * encryption and decryption of streams, plus wrappers for key export and for key and message
 * parameter reads and writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.CommonObject.Enums;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;
// ReSharper disable UnusedParameter.Global
#pragma warning disable CS8632 
#pragma warning disable CS8605

namespace IxdeTro.InternalInterfaces
{
	internal interface ICryptHelper
	{
		/// <summary>
		/// Defaults match IxdeTroEncryptPkcs7.Encrypt: Simple output and the Tx1 algorithm. In the
		/// shown caller, the provider handle is disposed by the caller after this returns.
		/// </summary>
		void Encrypt(
		  Stream source,
		  Stream dest,
		  SafeCryptProvHandle provider,
		  IList<X509Certificate2Tx> certsContext,
		  CancellationToken cancellationToken = default,
		  CryptType cryptType = CryptType.Simple,
		  CryptAlgorithm algorithm = CryptAlgorithm.Tx1);

		/// <summary>
		/// These checks take raw native pointers as nint and report their outcome as a bool rather
		/// than by throwing.
		/// </summary>
		bool CheckChainForCert(nint pcertPtr);

		bool CertCheckPrivateKey(nint pcertPtr);

		bool CheckCertForNotSignByHimSelft(nint pCertInfo);

		SafeCertContextHandle CreateCertFromByteArray(byte[] inputBytes);

		void FreeCertContext(nint certPtr);

		string GetCertEkuInfoByCertContextPtr(nint pCertInfo);

		void MakeRootCertAction(nint certInf, Action<nint> rootCertAction);

		/// <summary>
		/// The destination stream is optional and defaults to null.
		/// </summary>
		CMSG_STREAM_INFO CreateStreamInfo(long sourceStreamLength, Stream destenyStream = null);

		/// <summary>
		/// Both message-processing methods take an optional ASN.1 length that defaults to null.
		/// </summary>
		void ProcessAllStreamByCryptMsgUpdate(
		  SafeCryptMsgHandle cryptMsgHandle,
		  Stream sourceStream,
		  CancellationToken cancellationToken,
		  int? asn1Length = null);

		bool ProcessNextOneBlockOfData(
		  SafeCryptMsgHandle msgSafeKeyHandle,
		  Stream sourceStream,
		  CancellationToken cancellationToken,
		  int? asn1Length = null);

		/// <summary>
		/// A null result means no algorithm was determined for the message.
		/// </summary>
		CryptAlgorithm? TryFindAlgoritmForMessage(
		  SafeCryptMsgHandle safeCryptMsgHandle,
		  Stream sourceStream,
		  CancellationToken cancellationToken = default);

		void CryptDecryptProcessForStream(
		  SafeKeyHandle exchangeHandler,
		  Stream sourceStream,
		  Stream destenyStream,
		  CancellationToken cancellationToken = default);

		void CryptEncryptProcessForStream(
		  SafeKeyHandle hSessionKey,
		  Stream sourceStream,
		  Stream destenyStream,
		  CancellationToken cancellationToken = default);

		/// <summary>
		/// The trailing string parameter of each wrapper carries a name used when reporting a
		/// failure.
		/// </summary>
		byte[] CryptExportKeySupport(
		  SafeKeyHandle hKey,
		  SafeKeyHandle hExpKey,
		  CryptExportKeyBlobType dwBlobType,
		  CryptExportKeyTypes dwFlags,
		  string nameOf);

		void CryptSetKeyParamSupport(
		  SafeKeyHandle hKey,
		  CryptGetKeyParamFlags dwParam,
		  byte[] pbData,
		  uint dwFlags,
		  string nameOfParametr);

		byte[] CryptGetKeyParamSupport(
		  SafeKeyHandle hKey,
		  CryptGetKeyParamFlags dwParam,
		  int dwFlags,
		  string nameOfPrametr);

		byte[] CryptMsgGetParamSupport(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex,
		  string nameOfForError);
	}
}

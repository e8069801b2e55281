using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BrisaLio.Core.ByteBuffers;

namespace BrisaLio.Core {
	/// <summary>A simple cryptography class.</summary>
	public class XCryptor {

		#region Cryptographic api named algorithms
		/// <summary>Identifies the symmetric algorithm implementation to use.</summary>
		public enum Algorithm {
			/// <summary>Use the DESCryptoServiceProvider provider.</summary>
			Des,
			/// <summary>Use the RC2CryptoServiceProvider provider.</summary>
			Rc2,
			/// <summary>Use the TripleDESCryptoServiceProvider provider.</summary>
			TripleDes
		}//enum
		#endregion

		#region Constructors
		/// <summary>Default constructor.</summary>
		private XCryptor() { }//constructor
		#endregion

		#region Encryption methods

		/// <summary>Encrypts a string using some default algorithm.</summary>
		/// <param name="toEncrypt">The string to encrypt.</param>
		/// <returns>Encrypted string.</returns>
		public static string EncryptToString( string toEncrypt ) {
			return( EncryptToString(toEncrypt, Algorithm.TripleDes) );
		}//method

		/// <summary>Encrypts a string using a specified algorithm.</summary>
		/// <param name="toEncrypt">The string to encrypt.</param>
		/// <param name="algorithm">The algorithm to use for encryption.</param>
		/// <returns>Encrypted string.</returns>
		public static string EncryptToString( string toEncrypt, Algorithm algorithm ) {

			UTF8Encoding utf8 = new UTF8Encoding();
			// The buffer is sized in bytes, not characters: "é" is one char but two UTF-8 bytes.
			byte[] bytesToEncrypt = new byte[utf8.GetByteCount(toEncrypt)];
			utf8.GetBytes(toEncrypt, 0, toEncrypt.Length, bytesToEncrypt, 0);
			XByteBuffer encryptedBytes = new XByteBuffer(Encrypt(bytesToEncrypt, algorithm));
			return( Convert.ToBase64String(encryptedBytes.ReadRawBytes()) );

		}//method

		/// <summary>Encrypts an array bytes with an algorithm type.</summary>
		/// <param name="bytesToEncrypt">An array of bytes to encrypt.</param>
		/// <param name="algorithm">An algorithm identifier.</param>
		/// <returns>The array of encrypted bytes.</returns>
		public static byte[] Encrypt( byte[] bytesToEncrypt, Algorithm algorithm ) {

			// Create an symmetric encryption algorithm.
			SymmetricAlgorithm encryptionAlgorithm = null;
			switch( algorithm ) {
				case(Algorithm.Des): encryptionAlgorithm = new DESCryptoServiceProvider(); break;
				case(Algorithm.Rc2): encryptionAlgorithm = new RC2CryptoServiceProvider(); break;
				case(Algorithm.TripleDes): encryptionAlgorithm = new TripleDESCryptoServiceProvider(); break;
			}//switch

			// Generate the IV
			encryptionAlgorithm.GenerateIV();
			// A new key and IV are generated on every call and both are written into the output,
			// so Decrypt needs nothing besides the composed bytes. Default key sizes are 8 bytes
			// for DES, 16 for RC2 and 24 for TripleDES, and Decrypt relies on these lengths to
			// pick the algorithm.
			encryptionAlgorithm.GenerateKey();

			// Create output memory stream
			MemoryStream memoryStream = new MemoryStream();

			// Perform data piping, encrypting data as it passes through the crypto-stream.
			CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptionAlgorithm.CreateEncryptor(encryptionAlgorithm.Key, encryptionAlgorithm.IV), CryptoStreamMode.Write);
			cryptoStream.Write(bytesToEncrypt, 0, bytesToEncrypt.Length);
			cryptoStream.FlushFinalBlock();

			//compose, also passing unencrypted iv
			return( _Compose(encryptionAlgorithm.IV, encryptionAlgorithm.Key, new XByteBuffer(memoryStream.ToArray())) );
		}//method

		/// <summary>Performs binary composition of Initial Vector, Key and the encrypted data.</summary>
		/// <param name="iv">The IV.</param>
		/// <param name="key">The key.</param>
		/// <param name="encryptedData">The encrypted data.</param>
		/// <returns>The composed bytes.</returns>
		private static byte[] _Compose( byte[] iv, byte[] key, XByteBuffer encryptedData ) {

			//get the block and iteration count
			int ivKeyBlockSize, dataBlockSize, iterationCount;
			_GetBlockSizes(iv.Length + key.Length, encryptedData.DataLength, out ivKeyBlockSize, out dataBlockSize, out iterationCount );

			//byteify
			XByteBuffer combinedIvKey = new XByteBuffer(iv);
			combinedIvKey.WriteRawBytes(key);
			XByteBuffer composedData = new XByteBuffer();																				//new work space
			composedData.WriteRawBytes(_GenerateFillerBytes());																	//first bytes are random filler
			// With an 8-byte IV the iv+key length is 16, 24 or 32, which fits a byte.
			composedData.WriteByte((byte)combinedIvKey.DataLength);															//write the iv+key length as the fourth byte
			// Blocks of iv+key and data alternate. For TripleDES with 40 encrypted bytes, 40 % 32
			// is not zero, so each pass writes 4 iv+key bytes and 5 data bytes. After 8 passes all
			// 32 and all 40 bytes are used.
			for( int i = 0; i < iterationCount; i++ ) {																						//loop until all data is used up
				composedData.WriteRawBytes(combinedIvKey.ReadRawBytes(ivKeyBlockSize, true));				//write the current block data
				composedData.WriteRawBytes(encryptedData.ReadRawBytes(dataBlockSize, true));				//write the current block data
			}//for

			//return composed data;
			return( composedData.ReadRawBytes() );

		}//method

		/// <summary>Generates the appropriate amount of fill bytes, in this case three.</summary>
		/// <returns>The fill bytes.</returns>
		private static byte[] _GenerateFillerBytes() {
			//create a random set of 3 bytes;
			byte[] constantBlock = new byte[3];
			Random rnd = new Random((int)DateTime.Now.Ticks);
			rnd.NextBytes(constantBlock);
			return( constantBlock );
		}//method

		#endregion

		#region Decryption methods

		/// <summary>Decrypts a string encrypted by a specified algorithm.</summary>
		/// <param name="toDecrypt">The string to decrypt.</param>
		/// <returns>The decrypted string.</returns>
		public static string DecryptFromString( string toDecrypt ) {

			UTF8Encoding utf8 = new UTF8Encoding();
			return( utf8.GetString( Decrypt( Convert.FromBase64String(toDecrypt) ) ) );
		}//method

		/// <summary>Decrypts an array of bytes encrypted by a specified algorithm.</summary>
		/// <param name="bytesToDecrypt">The array of bytes to decrypt.</param>
		/// <returns>An array of decrypted bytes.</returns>
		public static byte[] Decrypt( byte[] bytesToDecrypt ) {

			XByteBuffer composedData = new XByteBuffer(bytesToDecrypt);
			XByteBuffer iv = new XByteBuffer(16);
			XByteBuffer key = new XByteBuffer(32);
			XByteBuffer encryptedData = new XByteBuffer();

			//decompose
			_Decompose(composedData, iv, key, encryptedData);

			// Create an symmetric algorithm based upon the length of the key.
			SymmetricAlgorithm algorithm = null;
			// A length byte other than 16, 24 or 32 already throws ArgumentException in
			// _GetBlockSizes, so only these three key lengths arrive here.
			switch( key.DataLength ) {
				case(8): algorithm = new DESCryptoServiceProvider(); break;
				case(16): algorithm = new RC2CryptoServiceProvider(); break;
				case(24): algorithm = new TripleDESCryptoServiceProvider(); break;
				default: throw new XCryptorException("Unknown encryption algorithm used; cannot decrypt.");
			}//switch

			//create output memory stream
			MemoryStream memoryStream = new MemoryStream();

			//perform data piping, decrypting data as it passes through the crypto-stream.
			CryptoStream cryptoStream = new CryptoStream(memoryStream, algorithm.CreateDecryptor(key.PeekRawBytes(), iv.PeekRawBytes()), CryptoStreamMode.Write);
			cryptoStream.Write(encryptedData.PeekRawBytes(), 0, encryptedData.DataLength);
			cryptoStream.FlushFinalBlock();

			return( memoryStream.ToArray() );

		}//method

		/// <summary>Performs binary decomposition of composed data.</summary>
		/// <param name="composedData">The composed data as a whole.</param>
		/// <param name="iv">The IV.</param>
		/// <param name="key">The key.</param>
		/// <param name="encryptedData">The encrypted data.</param>
		private static void _Decompose( XByteBuffer composedData, XByteBuffer iv, XByteBuffer key, XByteBuffer encryptedData ) {

			//reset work spaces
			iv.ResetBuffer(true);
			key.ResetBuffer(true);
			encryptedData.ResetBuffer(true);

			//extract fill 3 bytes
			composedData.ReadRawBytes(3, true);

			//get key length from composed bytes
			int ivKeyLength = composedData.ReadByte();

			//create buffs
			int ivKeyBlockSize, dataBlockSize, iterationCount;
			// These lengths must equal the ones _Compose used, or the blocks split at different
			// points and the key and data come out garbled.
			_GetBlockSizes( ivKeyLength, composedData.DataLength - ivKeyLength, out ivKeyBlockSize, out dataBlockSize, out iterationCount);

			//we only need ivkey compsition data
			XByteBuffer combinedIvKey = new XByteBuffer();
			//byteify
			for( int i = 0; i < iterationCount; i++ ) {																						//iterate until all data blocks are done
				combinedIvKey.WriteRawBytes(composedData.ReadRawBytes(ivKeyBlockSize, true));				//write the current block block to stream
				encryptedData.WriteRawBytes(composedData.ReadRawBytes(dataBlockSize, true));				//write the current data block to stream
			}//for

			// All three algorithms use a 64-bit block, so the IV is always 8 bytes and the rest is
			// the key: 8, 16 or 24 bytes.
			iv.WriteRawBytes(combinedIvKey.ReadRawBytes(0x08, true));														//first 8 bytes are the iv
			key.WriteRawBytes(combinedIvKey.ReadRawBytes(ivKeyLength - 8, true));											//the remaining bytes are the key

		}//method
				
		#endregion

		#region Composition methods

		/// <summary>Returns the data and iv+key block sizes for the specified lengths.</summary>
		/// <param name="ivKeyLength">The length of the combine ivKey.</param>
		/// <param name="encryptedData">The encrypted data.</param>
		/// <param name="ivKeyBlockSize">The IV/Key block size.</param>
		/// <param name="dataBlockSize">The data block size.</param>
		/// <param name="iterationCount">The number if iterations required.</param>
		private static void _GetBlockSizes( int ivKeyLength, XByteBuffer encryptedData, out int ivKeyBlockSize, out int dataBlockSize, out int iterationCount ) {
			_GetBlockSizes(ivKeyLength, encryptedData.DataLength - ivKeyLength, out ivKeyBlockSize, out dataBlockSize, out iterationCount);
		}//method

		/// <summary>Returns the data and iv+key block sizes for the specified lengths.</summary>
		/// <param name="ivKeyLength">The length of the combine ivKey.</param>
		/// <param name="dataLength">The length of the data.</param>
		/// <param name="ivKeyBlockSize">The IV/Key block size.</param>
		/// <param name="dataBlockSize">The data block size.</param>
		/// <param name="iterationCount">The number if iterations required.</param>
		/// <remarks>When if the lengths are the same the block size is 1:1.  That means for each block of data there is one block of IV/Key and one block of data in each iteration.</remarks>
		/// <remarks>When the lengths are not the same, but there is no remainder the algorithm follows this pattern.  If the IV/Key is longer than the data then for each block of data in each iteration there are n blocks of IV/Key, where n is the key length divided by the data length.  If the data is longer than the IV/Key then for each block of IV/Key there are n blocks of data, where n is the data length divided by the key length.</remarks>
		/// <remarks>When the lengths are not the same, and there is a remainder the algorithm follows this pattern.  Regardless of which length is longer, for all iterations the IV/Key block has a fixed length.  This length can either be 2, 3, or 4.  This would translate to size of IV/Key is 16, 24, or 32.  The data block size is the data length multiplied by that block length and divided by the IV/Key length.</remarks>
		private static void _GetBlockSizes( int ivKeyLength, int dataLength, out int ivKeyBlockSize, out int dataBlockSize, out int iterationCount ) {

			//select the max block sizing.  This value refers to the divisors of the given length
			int maximumBlockSize;
			switch( ivKeyLength ) {
				case(16): maximumBlockSize = 2; break;
				case(24): maximumBlockSize = 3; break;
				case(32): maximumBlockSize = 4; break;
				default: throw new ArgumentException("Parameter 'ivKeyLength' must have a value of 16, 24 or 32");
			}//switch

			//get into blocks, best case for even lengths
			if( ivKeyLength < dataLength ) {
				if( dataLength % ivKeyLength == 0 ) {
					ivKeyBlockSize = 1;
					dataBlockSize = ( dataLength / ivKeyLength );
				} else {
					//this is a more interesting case
					ivKeyBlockSize = maximumBlockSize;
					// Since ivKeyLength is 8 times maximumBlockSize, this equals dataLength / 8.
					// Encrypted data is a multiple of the 8-byte block, so the remainder cases
					// always run 8 iterations. For 24 and 16, each pass takes 3 iv+key bytes and 2
					// data bytes, 8 times.
					dataBlockSize = ( dataLength * maximumBlockSize ) / ivKeyLength;
				}
			}
			else if( ivKeyLength > dataLength ) {
				// dataLength must not be zero, or this divides by zero. Padded encrypted data
				// always holds at least one block.
				if( ivKeyLength % dataLength == 0 ) {
					ivKeyBlockSize = ( ivKeyLength / dataLength );
					dataBlockSize = 1;
				} else {
					dataBlockSize = ( dataLength * maximumBlockSize ) / ivKeyLength;
					ivKeyBlockSize = maximumBlockSize;
				}
			}
			else {
				ivKeyBlockSize = 1;
				dataBlockSize = 1;
			}

			// For example, 32 iv+key bytes and 64 data bytes divide evenly, giving blocks of 1 and
			// 2 and 32 iterations.
			iterationCount = dataLength / dataBlockSize;

		}//method

		#endregion


	}//class
}//namespace

using System;
using System.Text;
using System.Runtime.InteropServices;
using NativeLibs.Interfaces;
#if Net
using System.Runtime.InteropServices.ComTypes;
#endif
using NativeLibs.General;
using Microsoft.Win32.SafeHandles;
using System.Security;
using NativeLibs.Interfaces.Handles;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.CommonObject.Enums;
using NativeLibs.Interfaces.CommonObject;
using IxdeTro.Interface;
using CommonStructure = NativeLibs.Interfaces.CommonObject.CommonStructure;


namespace NativeLibs
{
    internal class ElraVoCryptoPro : IElraVo, ITxNativeDestroyApi
    {
        private readonly bool _isWindows;
        public ElraVoCryptoPro()
        {
            _isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        }
        /// <summary>
        /// Общий обработчик ошибок для методов, не возвращающих значения.
        /// </summary>
        /// <param name="some"></param>
        void ErrorHandler(System.Action some)
        {
            try
            {
                some.Invoke();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Общий обработчик ошибок для методов, возвращающих значения.
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="func"></param>
        TResult ErrorHandler<TResult>(Func<TResult> func)
        {
            try
            {
                return func.Invoke();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Общий обработчик ошибок для внешних методов, помечающих ошибки возвращаемым значением.
        /// </summary>
        /// <param name="memberName">
        /// Для правильной работы обязательно указываются все параметры,
        /// помеченные CallerMemberName в подлежащем отслеживанию методе.
        /// </param>
        /// <param name="inputInfo">Возвращаемый методом признак успеха или неудачи.</param>
        TResult ErrorHandler<TResult>(TResult inputInfo,
            [global::System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            CheckLastError(inputInfo, memberName);
            return inputInfo;
        }

        private void CheckLastError<TResult>(TResult Res, string memberName = "")
        {
        }
        [System.Diagnostics.Conditional("DEBUG")]
        private void LogLastError(string memberName = "")
        {
        }


        #region CRYPTOAPI

        /// <summary>
        /// Код последней ошибки кроссплатформенной библиотеки криптопровайдера.
        /// </summary>
        public Int32 GetLastError
        {
            get
            {
                return _isWindows ? Marshal.GetLastWin32Error() : CryptoApi.GetLastError();
            }
        }

        /// <summary>
        /// Освобождает контекст сертификата.
        /// </summary>
        /// <param name="handle">Хэндл контекста сертификата.</param>
        public void CertFreeCertificateContext(IntPtr handle)
        {
            ErrorHandler(() =>
            {
                CryptoApi.CertFreeCertificateContext(handle);
            });
        } 

        public void CertCloseStore(IntPtr handle, uint dwFlags)
        {
            ErrorHandler<bool>(() =>
            {
                return CryptoApi.CertCloseStore(handle, dwFlags);
            });
        }
        
        public bool CryptReleaseContext(IntPtr hCryptProv, uint dwFlags)
        {
            return ErrorHandler<bool>(() =>
            {
                return CryptoApi.CryptReleaseContext(hCryptProv, dwFlags);
            }
            );
        }
        
        public bool CryptDestroyHash(IntPtr handle)
        {
            return ErrorHandler<bool>(() =>
            {
                return CryptoApi.CryptDestroyHash(handle);
            });
        }

        public bool CryptMsgClose(IntPtr handle)
        {
            return ErrorHandler<bool>(() =>
            {
                return CryptoApi.CryptMsgClose(handle);
            });
        }

        /// <summary>
        /// Освобождает ресурсы цепочки сертификации, выделенные в CertCreateCertificateChainEngine.
        /// </summary>
        /// <param name="handle">Хэндл контекста цепочки сертификации.</param>
        public void CertFreeCertificateChainEngine(IntPtr handle)
        {
            ErrorHandler<bool>(() =>
            {
                return CryptoApi.CertFreeCertificateChainEngine(handle);
            });
        }

        /// <summary>
        /// Освобождает контекст цепочки сертификатов.
        /// </summary>
        /// <param name="handle">Хэндл контекста цепочки сертификатов.</param>
        public void CertFreeCertificateChain(IntPtr handle)
        {
            ErrorHandler(() =>
            {
                CryptoApi.CertFreeCertificateChain(handle);
            });
        }

        //    /// <summary>
        //    /// Уничтожает связанный с криптографическим хэндлом ключ.
        //    /// </summary>
        //    /// <param name="handle">Хэндл связанного ключа.</param>
        public bool CryptDestroyKey(IntPtr handle)
        {
            return ErrorHandler<bool>(() =>
            {
                return CryptoApi.CryptDestroyKey(handle);
            });
        }
        #endregion

        #region Проксирующие методы

        #region SafeCertContextHandle
        //    /// <summary>
        //    /// Функция CertDuplicateCertificateContext увеличивает счетчик ссылок на контекст сертификата, закодированного в формате X.509.
        //    /// </summary>
        //    /// <param name="pCertContext">Указатель на контекст, дублированный в этой функции.</param>
        SafeCertContextHandle ITxNativeDestroyApi.CertDuplicateCertificateContext(IntPtr pCertContext)
        {
            return CryptoApi.CertDuplicateCertificateContext(pCertContext);
        }
        #endregion        
        
        //    /// <summary>
        //    /// Создать хэш ссылку на данные из буфера
        //    /// </summary>
        //    /// <param name="hCryptProv">Дескриптор провайдера CSP</param>
        //    /// <param name="algId">Идентификатор алгоритма хэширования</param>
        //    /// <param name="hKey">Дескриптор ключа</param>
        //    /// <param name="dwFlags">Флаг хэширования 0 или CRYPT_SECRETDIGEST. Для создание MAC не используется</param>
        //    /// <param name="phHash">Дескриптор созданного хэша</param>
        //    /// <returns>Возвращаемые значения True-Успех,false-неудачно</returns>
        public bool CryptCreateHash(SafeCryptProvHandle hCryptProv, int algId, SafeKeyHandle hKey,
                                    CryptCreateHashFlags dwFlags, out SafeHashHandle phHash)
        {
            bool Res = CryptoApi.CryptCreateHash(hCryptProv, algId, hKey, dwFlags, out phHash);
            return ErrorHandler<bool>(Res, "CryptCreateHash");
        }
        //    /// <summary>
        //    /// Функция CryptSignHash создает цифровую подпись с помощью закрытого ключа отправителя, который ссылается указанный дескриптор провайдера,определяющий хэш-объект и ключ подписи
        //    /// </summary>
        //    /// <param name="hSafeHash">Хэндл объекта хэш</param>
        //    /// <param name="dwKeySpec">Спецификация ключа для ключ пары подпись</param>
        //    /// <param name="szDescription">Описание считываемых данных. </param>
        //    /// <param name="dwFlags">Управляют созданием подписи.</param>
        //    /// <param name="pbSignature">Указатель на буфер, для сохранения подписи. </param>
        //    /// <param name="pdwSigLen">Указатель на размер буфера </param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptSignHash(SafeHashHandle hSafeHash, CryptKeySpec dwKeySpec, string szDescription,
                                  CryptSignAndVerifyHashFlags dwFlags, byte[] pbSignature, ref int pdwSigLen)
        {
            bool Res = CryptoApi.CryptSignHash(hSafeHash, dwKeySpec, szDescription, dwFlags, pbSignature, ref pdwSigLen);
            return ErrorHandler<bool>(Res, "CryptSignHash");
        }
        //    /// <summary>
        //    /// Возвращает клуч из закодированных данных ключа и определяет назначение ключа.
        //    /// </summary>
        //    /// <param name="dwCertEncodingType">Coming</param>
        //    /// <param name="pCertInfo">Coming</param>
        //    /// <param name="pbKeyUsage">Указатель на буфер, в который возвращается байт (BYTEs), содержащих дополнительные байты использования ключа (unused key usage bits). Если использование ключа не обнаружено, то функция возвращает FALSE, устанавливает GetLastError в CRYPT_E_NOT_FOUND и устанавливает *pbKeyUsage в ноль.</param>
        //    /// <param name="cbKeyUsage">Кол-во байт (bytes), занимаемых памятью по указателю pbKeyUsage</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CertGetIntendedKeyUsage(int dwCertEncodingType, IntPtr pCertInfo, ref byte pbKeyUsage, int cbKeyUsage)
        {
            bool Res = CryptoApi.CertGetIntendedKeyUsage(dwCertEncodingType, pCertInfo, ref pbKeyUsage, cbKeyUsage);
            return ErrorHandler<bool>(Res, "CertGetIntendedKeyUsage");
        }
        //    /// <summary>
        //    /// вызывает экспорт функции CertGetCertificateChain.
        //    /// </summary>
        //    /// <param name="hChainEngine">Необходимо проверить цепочку сертификата по умолчанию. Задайте этот параметр NULL.</param>
        //    /// <param name="pCertContext">Указатель на контекст сертификата, объект подписанного сообщения (the signer of the signed message).</param>
        //    /// <param name="pTime">Необходимо выполнить проверку сертификата, используя текущее время. Устанавливает параметр NULL (real-time certificate revocation list) или параметр fresh within (max age) был указан в структуре CERT_CHAIN_PARA.</param>
        //    /// <param name="hAdditionalStore">Дополнительные хранилища для поиска ссылок. Задайте этот параметр NULL.</param>
        //    /// <param name="pChainPara">Схема ключей необходимо усовершенствовать использование проверки сертификата.Число байт в структуре. Этот параметр должен быть значение больше чем или равно сумме размеров полей cbSize и RequestedUsage.</param>
        //    /// <param name="dwFlags">Конфигурация параметров для цепочки сертификата.</param>
        //    /// <param name="pvReserved">Этот параметр зарезервирован для будущего использования и должен быть NULL.</param>
        //    /// <param name="ppChainContext">Адрес переменной , выбранный функцией для получения указателя на созданный контекст цепочки сертификата.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CertGetCertificateChain(IntPtr hChainEngine, SafeCertContextHandle pCertContext, IntPtr pTime,
                                            IntPtr hAdditionalStore, ref CommonStructure.CERT_CHAIN_PARA pChainPara,
                                            uint dwFlags, IntPtr pvReserved, ref ChainContextHandle ppChainContext, IVellaTecTokenLogon tokenLogon)
        {
            bool Res = CryptoApi.CertGetCertificateChain(hChainEngine, pCertContext, pTime, hAdditionalStore,
                                                         ref pChainPara, dwFlags, pvReserved, ref ppChainContext, tokenLogon?.FuncPinRequest, IntPtr.Zero);
            return ErrorHandler<bool>(Res, "CertGetCertificateChain");
        }
        public bool CertGetCertificateChain(IntPtr hChainEngine, IntPtr pCertContext, IntPtr pTime,
                                    IntPtr hAdditionalStore, ref CommonStructure.CERT_CHAIN_PARA pChainPara,
                                    uint dwFlags, IntPtr pvReserved, out ChainContextHandle ppChainContext, IVellaTecTokenLogon tokenLogon)
        {
            bool Res = CryptoApi.CertGetCertificateChain(hChainEngine, pCertContext, ref pTime, hAdditionalStore,
                                                         ref pChainPara, dwFlags, pvReserved, out ppChainContext, tokenLogon?.FuncPinRequest, IntPtr.Zero);
            return ErrorHandler<bool>(Res, "CertGetCertificateChain");
        }

        //    /// <summary>
        //    /// Для создания бибилиотечного объекта цепочки сертификатов.
        //    /// </summary>
        //    /// <param name="pConfig">Необходимо предоставить дополнительные ключи и сертификат полномочий (хранилища) для использования при проверке цепочек сертификатов. Если этот параметр NULL - creates the chain engine using the CERT_CHAIN_ENGINE_CONFIG structure.</param>
        //    /// <param name="hChainEngineHandle">Уникальный индентификатор, создает объект цепочки. Этот хэндл CryptoAPI, ввиде результирующего аргумента.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CertCreateCertificateChainEngine(ref CommonStructure.CERT_CHAIN_ENGINE_CONFIG pConfig, ref ChainEngineHandle hChainEngineHandle)
        {
            bool Res = CryptoApi.CertCreateCertificateChainEngine(ref pConfig, ref hChainEngineHandle);
            return ErrorHandler<bool>(Res, "CertCreateCertificateChainEngine");

        }

        //    /// <summary>
        //    /// Функция CertOpenStore открывает системное хранилище сертификатов.
        //    /// </summary>
        //    /// <param name="lpszStoreProvider">Содержит индентификатор типа хранилиша</param>
        //    /// <param name="dwMsgAndCertEncodingType">Содержит комбинированного типа кодировки сообщений и сертификата, используемые</param>
        //    /// <param name="hCryptProv">Определяет дескриптор (handle) провайдера, используемого для верификации сертификатов или шифрования или расшифровки сообщений. </param>
        //    /// <param name="dwFlags">Содержит флаги, указывающие местоположения системного хранилища.</param>
        //    /// <param name="pvPara">Указывает на строку, содержащую имя системного хранилища для открытия. </param>
        //    /// <returns>Хэндл открытого хранилища; в случае ошибки NULL</returns>
        public IntPtr CertOpenStore(int lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv,
                                    uint dwFlags, string pvPara)
        {
            return ErrorHandler<IntPtr>(() =>
                   {
                       Encoding myEncoding = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? Encoding.Unicode : Encoding.UTF32;
                       return CryptoApi.CertOpenStore(
                                      lpszStoreProvider,
                                      dwMsgAndCertEncodingType, hCryptProv, dwFlags,
                                      myEncoding.GetBytes(pvPara + "\0")
                                  );
                   });
        }
        public StoreHandle CertOpenStore(int lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv,
                                uint dwFlags, IntPtr pvPara)
        {
            return ErrorHandler<StoreHandle>(() =>
            {
                return CryptoApi.CertOpenStore(lpszStoreProvider,
                                                          dwMsgAndCertEncodingType, hCryptProv, dwFlags,
                                                          pvPara
                                                      );
            });
        }

        public IntPtr CertOpenSystemStore(IntPtr hprov, string szSubsystemProtocol)
        {
            return ErrorHandler<IntPtr>(() =>
            {
                return CryptoApi.CertOpenSystemStore(hprov, szSubsystemProtocol);
            });
        }

        //    /// <summary>
        //    /// The CertEnumCertificatesInStore function retrieves the first or next certificate context in a certificate store.
        //    //  Successive certificate contexts are retrieved by using calls to this function.
        //    /// </summary>
        //    /// <param name="phCertStore">Specifies the certificate store to be enumerated.</param>
        //    /// <param name="pPrevCertContext">Specifies the previous context and must be set to NULL on the first call to the function.Certificate contexts are returned one at a time. To enumerate certificate contexts, the function is called in a loop until NULL is returned.</param>
        //    /// <returns>If the function succeeds, the function returns a pointer to a read-only, certificate context that contains the next certificate in the store.</returns>
        public IntPtr CertEnumCertificatesInStore(IntPtr storeProvider, IntPtr prevCertContext)
        {
            return ErrorHandler<IntPtr>(() =>
            {
                return CryptoApi.CertEnumCertificatesInStore(storeProvider, prevCertContext);
            });
        }
        //    /// <summary>
        //    /// Функция CryptGetHashParam позволяет приложениям получать данные, управляющие локальными операциями хэширования.
        //    /// </summary>
        //    /// <param name="hHash">Дескриптор хэша</param>
        //    /// <param name="dwParam"> Номер параметра</param>
        //    /// <param name="pbData">Указатель на данные,или буфер</param>
        //    /// <param name="pdwDataLen">Указатель на длину данных,или буфера</param>
        //    /// <param name="dwFlags">Управляет функцией</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptGetHashParam(SafeHashHandle hHash, CryptHashProperty dwParam, out int pbData,
                                      ref int pdwDataLen, int dwFlags)
        {
            bool Res = CryptoApi.CryptGetHashParam(hHash, dwParam, out pbData, ref pdwDataLen, dwFlags);
            return ErrorHandler<bool>(Res, "CryptGetHashParam");
        }
        public bool CryptGetHashParam(SafeHashHandle hHash, CryptHashProperty dwParam, Span<byte> pbData,
                                      ref int pdwDataLen, int dwFlags)
        {
            bool Res = CryptoApi.CryptGetHashParam(hHash, dwParam, pbData, ref pdwDataLen, dwFlags);
            return ErrorHandler<bool>(Res, "CryptGetHashParam");
        }
        //    /// <summary>
        //    /// Функция CryptImportPublicKeyInfo преобразует открытый ключ из закодированного открытого ключа info структуры в контекст CSP. Параметр hCryptProv указывает контекст провайдера CSP. Контекст длолжен быть согласован с дополнительным алгоритмом, указанный в SubjectPublicKeyInfo. Функция возвращает в phKey дескриптор в криптопровайдере. Неопределенный pbKey - элемент в структуре CERT_PUBLIC_KEY_INFO (содержит BIT_STRING) не декодирован до вызова этой функции.
        //    /// </summary>
        //    /// <param name="hCryptProv">Дескриптор провайдера CSP</param>
        //    /// <param name="dwCertEncodingType">Определяет тип кодирования. </param>
        //    /// <param name="pInfo"> Определяет абстрактный синтаксис описывающий открытый ключ, преобразованный в ключ контекта CSP. </param>
        //    /// <param name="hKey">Дескриптор ссылки  на ключ, зашифрованный объект, созданный этой функцией</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptImportPublicKeyInfo(SafeCryptProvHandle hCryptProv, int dwCertEncodingType, IntPtr pInfo,
                                             out SafeKeyHandle phSafeKey)
        {
            bool Res = CryptoApi.CryptImportPublicKeyInfo(hCryptProv, dwCertEncodingType, pInfo, out phSafeKey);
            return ErrorHandler<bool>(Res, "CryptImportPublicKeyInfo");
        }

        //    /// <summary>
        //    /// Функция CryptImportKey передает ключ из BLOB ключа в криптографический провайдер. 
        //    /// </summary>
        //    /// <param name="hProv">Дескриптор поставщика, полученный в помощью вызова CryptAcquireContext.</param>
        //    /// <param name="pbData">Указатель на буфер, содержащий BLOB ключа. </param>
        //    /// <param name="dwDataLen">Длина, в байтах, буфера BLOB ключа, на который указывает параметр pbData.</param>
        //    /// <param name="hPubKey">Дескриптор алгоритма, которым был зашифрован BLOB ключа.</param>
        //    /// <param name="dwFlags">Управляет операцией функции CryptImportKey.</param>
        //    /// <param name="phKe">Указатель на ключ CryptoAPI, который был передан.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptImportKey(SafeCryptProvHandle hProv, byte[] pbData, int dwDataLen, SafeKeyHandle hPubKey,
                                   int dwFlags, out SafeKeyHandle phKe)
        {
            bool Res = CryptoApi.CryptImportKey(hProv, pbData, dwDataLen, hPubKey, dwFlags, out phKe);
            return ErrorHandler<bool>(Res, "CryptImportKey");
        }

        //    /// <summary>
        //    /// Функция CryptVerifySignature проверяет подпись цифрового объекта (например, хеш-объект) по открытому ключу отправителя, который относится к указанным поставщикам.
        //    /// </summary>
        //    /// <param name="hHash">Дескриптор объекта хэша</param>
        //    /// <param name="pbSignature">Указатель на буфер.</param>
        //    /// <param name="dwSigLen">Длина буфера pbSignature.</param>
        //    /// <param name="hPubKey">Дескриптор открытого ключа</param>
        //    /// <param name="szDescription">Описание данных для подписи. </param>
        //    /// <param name="dwFlags"> Задает конкретное значение для контроля над проверкой подписи.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptVerifySignature(SafeHashHandle hHash, byte[] pbSignature, int dwSigLen, SafeKeyHandle hPubKey,
                                         string szDescription, CryptSignAndVerifyHashFlags dwFlags)
        {
            bool Res = CryptoApi.CryptVerifySignature(hHash, pbSignature, dwSigLen, hPubKey, szDescription, dwFlags);
            return ErrorHandler<bool>(Res, "CryptVerifySignature");
        }

        //    /// <summary>
        //    /// Функция экспортирует криптографический ключ или пару из криптографического провайдера в BLOB ключа.
        //    /// </summary>
        //    /// <param name="hSafeKey">Дескриптор экспортируемого ключа</param>
        //    /// <param name="hExpSafeKey">Дескриптор ключа для шифрования экспортируемого ключа</param>
        //    /// <param name="dwBlobType">Тип BLOB (базовый формат, в котором ключи передаются между пользователями)ключа, для экспорта. </param>
        //    /// <param name="dwFlags">Параметр, определяющий дополнительные параметры работы функции.</param>
        //    /// <param name="pbData">Указатель на буфер, содержащий BLOB экспортируемого ключа.</param>
        //    /// <param name="pdwDataLen">Размер BLOB ключа в буфере, на который указывает параметр pbData.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptExportKey(SafeKeyHandle hSafeKey, SafeKeyHandle hExpSafeKey, CryptExportKeyBlobType dwBlobType,
                                   CryptExportKeyTypes dwFlags, byte[] pbData, ref int pdwDataLen)
        {
            bool Res = CryptoApi.CryptExportKey(hSafeKey, hExpSafeKey, dwBlobType, dwFlags, pbData, ref pdwDataLen);
            return ErrorHandler<bool>(Res, "CryptExportKey");
        }

        public unsafe bool CertFindCertificateInStore(StoreHandle hCertStore, CertFindType dwFindType, void* pvFindPara, ref SafeCertContextHandle pCertContext)
        {
            bool Res = CryptoApi.CertFindCertificateInStore(hCertStore, dwFindType, pvFindPara, ref pCertContext);
            return ErrorHandler<bool>(Res, "CertFindCertificateInStore");
        }

        public SafeCertContextHandle CertFindCertificateInStore(StoreHandle hCertStore, int dwCertEncodingType, int dwFindFlags, int dwFindType, IntPtr pvFindPara, IntPtr pPrevCertContext)
        {
            return ErrorHandler<SafeCertContextHandle>(() =>
            {
                return CryptoApi.CertFindCertificateInStore(hCertStore, dwCertEncodingType, dwFindFlags, dwFindType, pvFindPara, pPrevCertContext);
            });
        }
        //    /// <summary>
        //    /// Функция CryptEncodeObject кодирует struct в BLOB, используя определенные параметры в dwCertEncodingType.
        //    /// </summary>
        //    /// <param name="dwCertEncodingType">Указывает тип кодирования используемый функцией.</param>
        //    /// <param name="lpszStructType">Указывает тип структуры для кодирования. В приведенном ниже списке содержатся типовые структуры.</param>
        //    /// <param name="pvStructInfo">Указатель на заданный тип структуры для кодирования .</param>
        //    /// <param name="pbEncoded">Буфер, в котором сохраняется закодированное сообщение. Если длина буфера равна нулю, то функция не заполняет данные структуры и записывает размер, необходимый для буфера в переменную pcbEncoded.</param>
        //    /// <param name="pcbEncoded">Размер в байтах, буфер и длина закодированного сообщения.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptEncodeObject(int dwCertEncodingType, string lpszStructType, IntPtr pvStructInfo,
                                      byte[] pbEncoded, ref int pcbEncoded)
        {
            bool Res = CryptoApi.CryptEncodeObject(dwCertEncodingType, lpszStructType, pvStructInfo, pbEncoded, ref pcbEncoded);
            return ErrorHandler<bool>(Res, "CryptEncodeObject");
        }

        //    /// <summary>
        //    /// Функция CryptEncodeObject кодирует struct в BLOB, используя определенные параметры в dwCertEncodingType.
        //    /// </summary>
        //    /// <param name="dwCertEncodingType">Указывает тип кодирования используемый функцией.</param>
        //    /// <param name="lpszStructType">Указывает тип структуры для кодирования. В приведенном ниже списке содержатся типовые структуры.</param>
        //    /// <param name="pvStructInfo">Указатель на заданный тип структуры для кодирования .</param>
        //    /// <param name="pbEncoded">Буфер, в котором сохраняется закодированное сообщение. Если длина буфера равна нулю, то функция не заполняет данные структуры и записывает размер, необходимый для буфера в переменную pcbEncoded.</param>
        //    /// <param name="pcbEncoded">Размер в байтах, буфер и длина закодированного сообщения.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptEncodeObject(int dwCertEncodingType, string lpszStructType, IntPtr pvStructInfo,
                                      byte[] pbEncoded, ref uint pcbEncoded)
        {
            bool Res = CryptoApi.CryptEncodeObject(dwCertEncodingType, lpszStructType, pvStructInfo, pbEncoded, ref pcbEncoded);
            return ErrorHandler<bool>(Res, "CryptEncodeObject");
        }

        //    /// <summary>
        //    /// Функция CryptEncodeObject кодирует struct в BLOB, используя определенные параметры в dwCertEncodingType.
        //    /// </summary>
        //    /// <param name="dwCertEncodingType">Указывает тип кодирования используемый функцией.</param>
        //    /// <param name="lpszStructType">Указывает тип структуры для кодирования. В приведенном ниже списке содержатся типовые структуры.</param>
        //    /// <param name="pvStructInfo">Указатель на заданный тип структуры для кодирования .</param>
        //    /// <param name="pbEncoded">Буфер, в котором сохраняется закодированное сообщение. Если длина буфера равна нулю, то функция не заполняет данные структуры и записывает размер, необходимый для буфера в переменную pcbEncoded.</param>
        //    /// <param name="pcbEncoded">Размер в байтах, буфер и длина закодированного сообщения.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptEncodeObject(int dwCertEncodingType, int lpszStructType, IntPtr pvStructInfo,
                                      byte[] pbEncoded, ref int pcbEncoded)
        {
            bool Res = CryptoApi.CryptEncodeObject(dwCertEncodingType, lpszStructType, pvStructInfo, pbEncoded, ref pcbEncoded);
            return ErrorHandler<bool>(Res, "CryptEncodeObject");
        }

        //    /// <summary>
        //    /// Функция CryptEncodeObject кодирует struct в BLOB, используя определенные параметры в dwCertEncodingType.
        //    /// </summary>
        //    /// <param name="dwCertEncodingType">Указывает тип кодирования используемый функцией.</param>
        //    /// <param name="lpszStructType">Указывает тип структуры для кодирования. В приведенном ниже списке содержатся типовые структуры.</param>
        //    /// <param name="pvStructInfo">Указатель на заданный тип структуры для кодирования .</param>
        //    /// <param name="pbEncoded">Буфер, в котором сохраняется закодированное сообщение. Если длина буфера равна нулю, то функция не заполняет данные структуры и записывает размер, необходимый для буфера в переменную pcbEncoded.</param>
        //    /// <param name="pcbEncoded">Размер в байтах, буфер и длина закодированного сообщения.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptEncodeObject(int dwCertEncodingType, int lpszStructType, IntPtr pvStructInfo,
                                      byte[] pbEncoded, ref uint pcbEncoded)
        {
            bool Res = CryptoApi.CryptEncodeObject(dwCertEncodingType, lpszStructType, pvStructInfo, pbEncoded, ref pcbEncoded);
            return ErrorHandler<bool>(Res, "CryptEncodeObject");
        }

        //   /// <summary>
        //   /// Создает контекст сертификата из закодированного сертификационного BLOB.
        //   /// </summary>
        //   /// <param name="dwCertEncodingType">Определяет тип кодирования закодированного сертификата.</param>
        //   /// <param name="pbCertEncoded">Указатель на закодированный сертификат.</param>
        //   /// <param name="cbCertEncoded">Длина закодированного сертификата в байтах.</param>
        //   /// <returns>Если функция выполняется успешно, она возвращает указатель на сертификат context.</returns>
        public SafeCertContextHandle CertCreateCertificateContext(CertEncodingType dwCertEncodingType, byte[] pbCertEncoded, int cbCertEncoded)
        {
            return ErrorHandler<SafeCertContextHandle>(() =>
            {
                return CryptoApi.CertCreateCertificateContext(dwCertEncodingType, pbCertEncoded, cbCertEncoded);
            });
        }

        //    /// <summary>
        //    /// Функция CertAddCertificateContextToStore добавляет контекст сертификата в хранилище сертификатов.
        //    /// </summary>
        //    /// <param name="hCertStore">Дескриптор хранилища сертификатов.</param>
        //    /// <param name="pCertContext">Указатель на контекст сертификата для добавления хранилища.</param>
        //    /// <param name="dwAddDisposition">Если контекст сертификата, который будет добавлен уже в хранилище, этот параметр задаёт действия, которые нужно выполнить.</param>
        //    /// <param name="ppStoreContext">Адрес, по которому будет возвращен указатель на контекст сертификата в хранилище</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CertAddCertificateContextToStore(IntPtr hCertStore, IntPtr pCertContext, int dwAddDisposition, ref IntPtr ppStoreContext)
        {
            bool Res = CryptoApi.CertAddCertificateContextToStore(hCertStore, pCertContext, dwAddDisposition, ref ppStoreContext);
            return ErrorHandler<bool>(Res, "CertAddCertificateContextToStore");
        }
        public bool CertAddCertificateContextToStore(IntPtr hCertStore, IntPtr pCertContext, int dwAddDisposition, IntPtr  ppStoreContext)
        {
            return ErrorHandler<bool>(() =>
            {
                return CryptoApi.CertAddCertificateContextToStore(hCertStore, pCertContext, dwAddDisposition, ppStoreContext);
            });
        }

        //    /// <summary>
        //    /// Функция CryptAcquireCertificatePrivateKey приобретает закрытый ключ сертификата.
        //    /// </summary>
        //    /// <param name="dwFlags">Указывает параметры желаемого дескриптора криптографического провайдера или NCrypt.</param>
        //    /// <param name="pvReserved"> Зарезервирован для использования в будущем и должно быть NULL.</param>
        //    /// <param name="pfCallerFreeProvOrNCryptKey">True - приложения ответственности звонящего, чтобы освободить handle, phCryptProvOrNCryptKey , возвращенный этой функцией. </param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptAcquireCertificatePrivateKey(SafeCertContextHandle pCert, CryptAcquireCertificatePrivateKeyFlags dwFlags, IntPtr pvParameters, out IntPtr phCryptProvOrNCryptKey, out CryptKeySpec pdwKeySpec, out bool pfCallerFreeProvOrNCryptKey, IVellaTecTokenLogon tokenLogon)
        {
            bool Res = CryptoApi.CryptAcquireCertificatePrivateKey(pCert, dwFlags, pvParameters, out phCryptProvOrNCryptKey, out pdwKeySpec, out pfCallerFreeProvOrNCryptKey, tokenLogon?.FuncPinRequest, IntPtr.Zero);
            return ErrorHandler<bool>(Res, "CryptAcquireCertificatePrivateKey");
        }
        public bool CryptAcquireCertificatePrivateKey(IntPtr pCert, int dwFlags, IntPtr pvReserved, ref SafeCryptProvHandle phCryptProv, ref uint pdwKeySpec, ref bool pfCallerFreeProv, IVellaTecTokenLogon tokenLogon)
        {
            bool Res = CryptoApi.CryptAcquireCertificatePrivateKey(pCert, dwFlags, pvReserved, ref phCryptProv, ref pdwKeySpec, ref pfCallerFreeProv, tokenLogon?.FuncPinRequest, IntPtr.Zero);
            return ErrorHandler<bool>(Res, "CryptAcquireCertificatePrivateKey");
        }

        //    /// <summary>
        //    /// Функция CryptHashData добавляет данные в указанный hash объект.
        //    /// </summary>
        //    /// <param name="hHash">Дескриптор хэша.</param>
        //    /// <param name="pbData">Указатель на буфер, содержащий данные для вычисления хэша</param>
        //    /// <param name="dwDataLen"> Длина, в байтах, данных в буфере pbData.</param>
        //    /// <param name="dwFlags"> Параметр, который управляет выполнением функции.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptHashData(SafeHashHandle hSafeHash, byte[] pbData, int dwDataLen, int dwFlags)
        {
            return ErrorHandler<bool>(() =>
            {
                return CryptoApi.CryptHashData(hSafeHash, pbData, dwDataLen, dwFlags);
            });
        }

        //    /// <summary>
        //    /// The CryptMsgCalculateEncodedLength функция вычисляет длину закодированного сообщения с учетом заданных параметров.
        //    /// </summary>
        //    /// <param name="dwMsgEncodingType">тип кодирования используется либо для S/MIME или PKCS #7.</param>
        //    /// <param name="dwFlags">Этот параметр не используется и должен быть равен нулю.</param>
        //    /// <param name="dwMsgType">Тип закодированного сообщения и дополнительную информацию. </param>
        //    /// <param name="pvMsgEncodeInfo">Структура, содержащая информацию кодирования. Требуемая структура зависит от dwMsgType.</param>
        //    /// <param name="pszInnerContentObjId">Строка, которая определяет тип внутреннего контента для сообщения.</param>
        //    /// <param name="cbData">Максимальная длина данных закодированного сообщения. Этот параметр используется, чтобы оценить наиболее удобный способ кодирования данных. Если этот параметр неизвестен, то этот параметр может быть равен нулю.</param>
        //    /// <returns>Длина закодированного сообщения.</returns>
        public int CryptMsgCalculateEncodedLength(int dwMsgEncodingType,
                                                   int dwFlags,
                                                   int dwMsgType,
                                                   ref CommonStructure.CMSG_SIGNED_ENCODE_INFO pvMsgEncodeInfo,
                                                   string pszInnerContentObjId,
                                                   int cbData)
        {
            int Res = CryptoApi.CryptMsgCalculateEncodedLength(dwMsgEncodingType, dwFlags, dwMsgType, ref pvMsgEncodeInfo,
                                                           pszInnerContentObjId, cbData);
            return ErrorHandler<int>(Res, "CryptMsgCalculateEncodedLength");
        }

        //    /// <summary>
        //    /// Функция CryptMsgOpenToEncode открывает кодированный PKCS#7 (PKCS #7) или многоцелевых Интернет-почта расширений (S/MIME) сообщение для кодирования с помощью функции CryptMsgUpdate.
        //    /// </summary>
        //    /// <param name="dwMsgEncodingType">Тип кодирования используется либо для S/MIME или PKCS #7.</param>
        //    /// <param name="dwFlags">Определяет семантику для закодированного сообщения. Для быстродействия эти флаги должны быть равны нулю. В этом случае стандартная семантика CAdES включена.</param>
        //    /// <param name="dwMsgType">Тип закодированного сообщения и дополнительную информацию. </param>
        //    /// <param name="pvMsgEncodeInfo">Структура, содержащая информацию кодирования. Требуемая структура зависит от dwMsgType.</param>
        //    /// <param name="pszInnerContentObjId">Строка, которая определяет тип внутреннего контента для сообщения.</param>
        //    /// <param name="pStreamInfo">Указатель на структуру CMSG_STREAM_INFO.</param>
        //    /// <returns>Дескриптор созданного закодированного сообщения, или NULL для сбоя .</returns>
        public SafeCryptMsgHandle CryptMsgOpenToEncode(uint dwMsgEncodingType, uint dwFlags, uint dwMsgType,
                                                ref CommonStructure.CMSG_ENVELOPED_ENCODE_INFO  pvMsgEncodeInfo,
                                                 string pszInnerContentObjId, 
                                                 ref CommonStructure.CMSG_STREAM_INFO pStreamInfo)
        {
            SafeCryptMsgHandle Res = CryptoApi.CryptMsgOpenToEncode(dwMsgEncodingType, dwFlags, dwMsgType, ref pvMsgEncodeInfo,
                                                               pszInnerContentObjId, ref pStreamInfo);
            return ErrorHandler<SafeCryptMsgHandle>(Res, "CryptMsgOpenToEncode");
        }
        public SafeCryptMsgHandle CryptMsgOpenToEncode(uint dwMsgEncodingType, uint dwFlags, CryptMsgParamType dwMsgType,
                                                            ref CommonStructure.CMSG_SIGNED_ENCODE_INFO pvMsgEncodeInfo,
                                                             string pszInnerContentObjId,
                                                             ref CommonStructure.CMSG_STREAM_INFO pStreamInfo)
        {
            SafeCryptMsgHandle Res = CryptoApi.CryptMsgOpenToEncode(dwMsgEncodingType, dwFlags, dwMsgType, ref pvMsgEncodeInfo,
                                                               pszInnerContentObjId, ref pStreamInfo);
            return ErrorHandler<SafeCryptMsgHandle>(Res, "CryptMsgOpenToEncode");
        }
        public SafeCryptMsgHandle CryptMsgOpenToEncode(uint dwMsgEncodingType, uint dwFlags, uint dwMsgType,
                                                ref CommonStructure.CMSG_SIGNED_ENCODE_INFO pvMsgEncodeInfo,
                                                 string pszInnerContentObjId,
                                                 ref CommonStructure.CMSG_STREAM_INFO pStreamInfo)
        {
            SafeCryptMsgHandle Res = CryptoApi.CryptMsgOpenToEncode(dwMsgEncodingType, dwFlags, dwMsgType, ref pvMsgEncodeInfo,
                                                               pszInnerContentObjId, ref pStreamInfo);
            return ErrorHandler<SafeCryptMsgHandle>(Res, "CryptMsgOpenToEncode");
        }

        public SafeCryptMsgHandle CryptMsgOpenToEncode(uint dwMsgEncodingType, uint dwFlags, uint dwMsgType,
                                                        ref CommonStructure.CMSG_SIGNED_ENCODE_INFO pvMsgEncodeInfo,
                                                        string pszInnerContentObjId,
                                                        IntPtr pStreamInfo)
        {
            SafeCryptMsgHandle Res = CryptoApi.CryptMsgOpenToEncode(dwMsgEncodingType, dwFlags, dwMsgType, ref pvMsgEncodeInfo,
                                                               pszInnerContentObjId, pStreamInfo);
            return ErrorHandler<SafeCryptMsgHandle>(Res, "CryptMsgOpenToEncode");
        }

        //    /// <summary>
        //    /// The CryptMsgUpdate функция отправляет дополнительные данные для кодирования. Функция может быть вызвана до 
        //    //  окончания кодирования сообщения, для передачи любого потока данных.
        //    /// </summary>
        //    /// <param name="hCryptMsg">Дескриптор закодированного закрытого сообщения</param>
        //    /// <param name="pbData">Дополнительные данные  для кодирования</param>
        //    /// <param name="cbData">Размер дополнительных данных в байтах для кодирования</param>
        //    /// <param name="fFinal">Последние данные для обновления</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptMsgUpdate(SafeCryptMsgHandle hSafeCryptMsg, byte[] pbData, int cbData, bool fFinal)
        {
            return ErrorHandler<bool>(() =>
            {
                return CryptoApi.CryptMsgUpdate(hSafeCryptMsg, pbData, cbData, fFinal);
            });
        }
        public bool CryptMsgUpdate(SafeCryptMsgHandle hSafeCryptMsg, IntPtr pbData, int cbData, bool fFinal)
        {
            return ErrorHandler<bool>(() =>
            {
                return CryptoApi.CryptMsgUpdate(hSafeCryptMsg, pbData, cbData, fFinal);
            });
        }

        //    /// <summary>
        //    /// Функция CryptMsgGetParam получает параметры закодированного или декодированного сообщения CryptoAPI (PKCS 7).
        //    /// </summary>
        //    /// <param name="hCryptMsg">Дескриптор закодированного закрытого сообщения</param>
        //    /// <param name="dwParamType">Тип параметра для рассмотрения.</param>
        //    /// <param name="dwIndex">Номер индекса для информации по параметру.</param>
        //    /// <param name="pvData">Указатель на буфер.</param>
        //    /// <param name="pcbData">Указатель на размер данных в буфере.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex,
                                      out CryptMsgType pvData, [In][Out] ref int pcbData)
        {
            bool Res = CryptoApi.CryptMsgGetParam(hCryptMsg, dwParamType, dwIndex, out pvData, ref pcbData);
            return ErrorHandler<bool>(Res, "CryptMsgGetParam");
        }
        public bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex,
                                      IntPtr pvData, [In][Out] ref int pcbData)
        {
            bool Res = CryptoApi.CryptMsgGetParam(hCryptMsg, dwParamType, dwIndex, pvData, ref pcbData);
            return ErrorHandler<bool>(Res, "CryptMsgGetParam");
        }
        public bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex,
                                      IntPtr pvData, [In][Out] ref ulong pcbData)
        {
            bool Res = CryptoApi.CryptMsgGetParam(hCryptMsg, dwParamType, dwIndex, pvData, ref pcbData);
            return ErrorHandler<bool>(Res, "CryptMsgGetParam");
        }
        public bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex,
                                      [Out] byte[] pvData, [In][Out] ref int pcbData)
        {
            bool Res = CryptoApi.CryptMsgGetParam(hCryptMsg, dwParamType, dwIndex, pvData, ref pcbData);
            return ErrorHandler<bool>(Res, "CryptMsgGetParam");
        }
        public bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex,
                                      out int pvData, [In][Out] ref int pcbData)
        {
            bool Res = CryptoApi.CryptMsgGetParam(hCryptMsg, dwParamType, dwIndex, out pvData, ref pcbData);
            return ErrorHandler<bool>(Res, "CryptMsgGetParam");
        }


        //    /// <summary>
        //    /// Функция CryptEncryptMessage шифрует и кодирует сообщение.
        //    /// </summary>
        //    /// <param name="pEncryptPara">Указывает на структуру CRYPT_ENCRYPT_MESSAGE_PARA, которая содержит параметры шифрования.</param>
        //    /// <param name="cRecipientCert">Число получателей.</param>
        //    /// <param name="rgpRecipientCert">Указывает на массив указателей на получателей сертификатов. Массив содержит число указателей, указанных в cRecipientCert.</param>
        //    /// <param name="pbToBeEncrypted">Данные для шифрования.</param>
        //    /// <param name="cbToBeEncrypted">Размер зашифровываемых данных.</param>
        //    /// <param name="pbEncryptedBlob">Указатель на буфер для приема зашифрованных данных.</param>
        //    /// <param name="pcbEncryptedBlob">Размер зашифрованного BLOB.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptEncryptMessage(ref  CommonStructure.CRYPT_ENCRYPT_MESSAGE_PARA pEncryptPara, int cRecipientCert,
                                        IntPtr[] rgpRecipientCert, byte[] pbToBeEncrypted, int cbToBeEncrypted,
                                        byte[] pbEncryptedBlob, ref int pcbEncryptedBlob)
        {
            bool Res = CryptoApi.CryptEncryptMessage(ref pEncryptPara, cRecipientCert, rgpRecipientCert, pbToBeEncrypted,
                                                     cbToBeEncrypted, pbEncryptedBlob, ref pcbEncryptedBlob);
            return ErrorHandler<bool>(Res, "CryptEncryptMessage");
        }

        //    /// <summary>
        //    /// Функция CryptDecryptMessage расшифровывает и декодирует сообщение.
        //    /// </summary>
        //    /// <param name="pDecryptPara">Указывает на структуру CRYPT_DECRYPT_MESSAGE_PARA, которая содержит параметры расшифрования.</param>
        //    /// <param name="pbEncryptedBlob">Указывает на зашифрованные данные для расшифровки.</param>
        //    /// <param name="cbEncryptedBlob">Размер шифрованных данных, указанные в pbEncryptedBlob.</param>
        //    /// <param name="pbDecrypted">Указатель на буфер, для сохранения раcшифрованных данных.</param>
        //    /// <param name="pcbDecrypted">Указатель на размер буфера pbDecrypted на входе;
        //    /// на выходе pcbDecrypted устанавливается равным размеру результирующего BLOB, независимо от того, 
        //    /// создавался исходный BLOB.</param>
        //    /// <param name="ppXchgCert">Указывает на место, куда будет помещен указатель на контекст сертификата получателя (recipient certificate), 
        //    /// использованный для расшифрования.Задавать NULL, если контекст сертификата не будет возвращен.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptDecryptMessage(ref  CommonStructure.CRYPT_DECRYPT_MESSAGE_PARA pDecryptPara, byte[] pbEncryptedBlob, int cbEncryptedBlob,
                                       byte[] pbDecrypted, ref int pcbDecrypted, IntPtr ppXchgCert)
        {
            bool Res = CryptoApi.CryptDecryptMessage(ref pDecryptPara, pbEncryptedBlob, cbEncryptedBlob, pbDecrypted, ref pcbDecrypted, ppXchgCert);
            return ErrorHandler<bool>(Res, "CryptDecryptMessage");
        }

        //    /// <summary>
        //    /// The CryptMsgOpenToDecode функция открывает кодированный PKCS#7 (PKCS #7) или Многоцелевое расширение Internet почты (S/MIME) сообщения для декодирования. Сообщение декодируется и проверяется функциями CryptMsgUpdate и CryptMsgControl.;
        //    /// </summary>
        //    /// <param name="dwMsgEncodingType">Тип кодирования используется либо для S/MIME или PKCS #7.</param>
        //    /// <param name="dwFlags">Определяет семантику для закодированного сообщения. Для быстродействия эти флаги должны быть равны нулю. В этом случае стандартная семантика CAdES включена.</param>
        //    /// <param name="dwMsgType">Поле используется только если тип кодирования PKCS #7. Этот параметр должен быть ноль, если принято значение для S/MIME кодирование.</param>
        //    /// <param name="hCryptProv">Указывает дескриптор криптографического провайдера, который используется при проверке подписанных сообщений. </param>
        //    /// <param name="pRecipientInfo"> Указатель на структуру CERT_INFO.</param>
        //    /// <returns>Дескриптор открытого сообщения, готового для DECODED.If функция терпит неудачу, NULL возвращается. Чтобы получить расширенную информацию об ошибке, используйте функцию GetLastError.</returns>
        public SafeCryptMsgHandle CryptMsgOpenToDecode(MsgEncodingType dwMsgEncodingType, uint dwFlags, uint dwMsgType,
                                                       IntPtr hCryptProv, IntPtr pRecipientInfo,
                                                       ref CommonStructure.CMSG_STREAM_INFO pStreamInfo, IVellaTecTokenLogon tokenLogon)
        {
            SafeCryptMsgHandle Res = CryptoApi.CryptMsgOpenToDecode(dwMsgEncodingType, dwFlags, dwMsgType, hCryptProv,
                                                                pRecipientInfo, ref pStreamInfo, tokenLogon?.FuncPinRequest, IntPtr.Zero);
            return ErrorHandler<SafeCryptMsgHandle>(Res, "CryptMsgOpenToDecode");
        }
        public SafeCryptMsgHandle CryptMsgOpenToDecode(MsgEncodingType dwMsgEncodingType, uint dwFlags, uint dwMsgType,
                                                        IntPtr hCryptProv, IntPtr pRecipientInfo,
                                                        IntPtr pStreamInfo, IVellaTecTokenLogon tokenLogon)
        {
            SafeCryptMsgHandle Res = CryptoApi.CryptMsgOpenToDecode(dwMsgEncodingType, dwFlags, dwMsgType, hCryptProv,
                                                                pRecipientInfo, pStreamInfo, tokenLogon?.FuncPinRequest, IntPtr.Zero);
            return ErrorHandler<SafeCryptMsgHandle>(Res, "CryptMsgOpenToDecode");
        }
        public SafeCryptMsgHandle CryptMsgOpenToDecode(MsgEncodingType dwMsgEncodingType, int dwFlags, int dwMsgType, IntPtr hCryptProv, IntPtr pRecipientInfo, 
                                                      ref CommonStructure.CMSG_STREAM_INFO pStreamInfo, IVellaTecTokenLogon tokenLogon)
        {
            SafeCryptMsgHandle Res = CryptoApi.CryptMsgOpenToDecode(dwMsgEncodingType, dwFlags, dwMsgType, hCryptProv, pRecipientInfo,
                                                              ref pStreamInfo, tokenLogon?.FuncPinRequest, IntPtr.Zero);
            return ErrorHandler<SafeCryptMsgHandle>(Res, "CryptMsgOpenToDecode");
        }

        //    /// <summary>
        //    /// The CryptMsgControl функция должен быть вызван, после декодирования сообщения.
        //    /// </summary>
        //    /// <param name="hCryptMsg">Дескриптор кодированного подписанного сообщения .</param>
        //    /// <param name="dwFlags">Этот параметр не используется и должен быть равен нулю.</param>
        //    /// <param name="dwCtrlType">Определяет операции должна выполняться на кодированном или декодированном сообщении. Для получения информации об управляющих типов, а также указателей на их соответствующие параметры для которых они предназначены, смотрите примечания.</param>
        //    /// <param name="pvCtrlPara">Указатель на информацию, чтобы управлять декодированием сообщения. </param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptMsgControl(SafeCryptMsgHandle hSafeCryptMsg, uint dwFlags, uint dwCtrlType, ref CommonStructure.CMSG_CTRL_DECRYPT_PARA pvCtrlPara)
        {
            bool Res = CryptoApi.CryptMsgControl(hSafeCryptMsg, dwFlags, dwCtrlType, ref pvCtrlPara);
            return ErrorHandler<bool>(Res, "CryptMsgControl");
        }
        public bool CryptMsgControl(SafeCryptMsgHandle hSafeCryptMsg, int dwFlags, MsgControlType dwCtrlType, ref CommonStructure.CERT_INFO pvCtrlPara)
        {
            bool Res = CryptoApi.CryptMsgControl(hSafeCryptMsg, dwFlags, dwCtrlType, ref pvCtrlPara);
            return ErrorHandler<bool>(Res, "CryptMsgControl");
        }
        public bool CryptMsgControl(SafeCryptMsgHandle hSafeCryptMsg, int dwFlags, MsgControlType dwCtrlType, ref  CommonStructure.CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR_PARA pvCtrlPara)
        {
            bool Res = CryptoApi.CryptMsgControl(hSafeCryptMsg, dwFlags, dwCtrlType, ref pvCtrlPara);
            return ErrorHandler<bool>(Res, "CryptMsgControl");
        }

        //    /// <summary>
        //    /// Функция CryptGetProvParam извлекает параметры, которые управляют CSP операциями.
        //    /// </summary>
        //    /// <param name="safeProvHandle">Дескриптор поставщика, полученный в этом профиле при вызове функции CryptAcquireContext, относится к проверяемому провайдеру.</param>
        //    /// <param name="dwParam">Параметр запроса</param>
        //    /// <param name="pbData">Указатель на буфер данных параметра</param>
        //    /// <param name="dwDataLen">Указатель на длину данных в байтах</param>
        //    /// <param name="dwFlags">Дополнительные параметры запроса, для PP_ENUM*. 0 или CRYPT_FIRST.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptGetProvParam(SafeCryptProvHandle safeProvHandle, CryptProvParam dwParam, byte[] pbData, ref int dwDataLen, int dwFlags)
        {
            bool Res = CryptoApi.CryptGetProvParam(safeProvHandle, dwParam, pbData, ref dwDataLen, dwFlags);
            return ErrorHandler<bool>(Res, "CryptGetProvParam");
        }
        public bool CryptGetProvParam(SafeCryptProvHandle hProv, int dwParam, StringBuilder pbData, ref int dwDataLen, int dwFlags)
        {
            bool Res = CryptoApi.CryptGetProvParam(hProv, dwParam, pbData, ref dwDataLen, dwFlags);
            return ErrorHandler<bool>(Res, "CryptGetProvParam");
        }
        public bool CryptGetProvParam(SafeCryptProvHandle hProv, CryptProvParam dwParam, StringBuilder pbData, ref int dwDataLen, int dwFlags)
        {
            bool Res = CryptoApi.CryptGetProvParam(hProv, dwParam, pbData, ref dwDataLen, dwFlags);
            return ErrorHandler<bool>(Res, "CryptGetProvParam");
        }
        public bool CryptGetProvParam(SafeCryptProvHandle hProv, uint dwParam, byte[] pbData, ref uint pdwDataLen, uint dwFlags)
        {
            bool Res = CryptoApi.CryptGetProvParam(hProv, dwParam, pbData, ref pdwDataLen, dwFlags);
            return ErrorHandler<bool>(Res, "CryptGetProvParam");
        }
        public bool CryptGetProvParam(SafeCryptProvHandle safeProvHandle, CryptProvParam dwParam, IntPtr pbData, ref int dwDataLen, int dwFlags)
        {
            bool Res = CryptoApi.CryptGetProvParam(safeProvHandle, dwParam, pbData, ref dwDataLen, dwFlags);
            return ErrorHandler<bool>(Res, "CryptGetProvParam");
        }

        //    /// <summary>
        //    /// The CertGetCertificateContextProperty function retrieves the information contained in an extended property of a certificate context.
        //    /// </summary>
        //    /// <param name="pCertContext">Pointer to the certificate context whose property is to be retrieved.</param>
        //    /// <param name="dwPropId">ID of the property to be retrieved.</param>
        //    /// <param name="pvData">Pointer to a buffer to receive the extended property data.</param>
        //    /// <param name="pcbData">Size, in bytes, of the data copied to pvData. When pvData is NULL, this parameter receives the number of bytes needed for the data.</param>
        //    /// <returns>nonzero (TRUE).</returns>
        public bool CertGetCertificateContextProperty(IntPtr pCertContext, int dwPropId, byte[] pvData, ref int pcbData)
        {
            bool Res = CryptoApi.CertGetCertificateContextProperty(pCertContext, dwPropId, pvData, ref pcbData);
            return ErrorHandler<bool>(Res, "CertGetCertificateContextProperty");
        }
        public bool CertGetTokenInfo(IntPtr pCertContext, ref CommonStructure.StorageInfo pvData)
        {
            int pcbData = default(int);
            if (!CryptoApi.CertGetCertificateContextProperty(pCertContext, 32769, null, ref pcbData))
            {
                return false;
            }
            byte[] data = new byte[pcbData];
            if (!CryptoApi.CertGetCertificateContextProperty(pCertContext, 32769, data, ref pcbData))
            {
                return false;
            }
            unsafe
            {
                fixed (byte* ptr = data)
                {
                    pvData = (CommonStructure.StorageInfo)Marshal.PtrToStructure((IntPtr)ptr, typeof(CommonStructure.StorageInfo));
                }
            }
            return true;
        }

        //    /// <summary>
        //    /// Функция CryptExportPublicKeyInfo экспортирует открытый ключ в структуру CERT_PUBLIC_KEY_INFO.
        //    /// </summary>
        //    /// <param name="hProvOrNCryptKey">Указывает криптографический провайдер для использования.</param>
        //    /// <param name="dwCertEncodingType">Определяет тип кодирования.</param>
        //    /// <param name="pInfo">Указатель на буфер, который получает CERT_PUBLIC_KEY_INFO</param>
        //    /// <param name="pcbInfo">Определяет (Указатель на) размер  pInfo в байтах.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptExportPublicKeyInfo(IntPtr hCryptProvOrNCryptKey, int dwKeySpec, int dwCertEncodingType,
                                             IntPtr pInfo, ref int pcbInfo)
        {
            bool Res = CryptoApi.CryptExportPublicKeyInfo(hCryptProvOrNCryptKey, dwKeySpec, dwCertEncodingType, pInfo, ref pcbInfo);
            return ErrorHandler<bool>(Res, "CryptExportPublicKeyInfo");
        }

        //    /// <summary>
        //    /// Функция CryptGetKeyParam позволяет приложениям получить данные ключа, управляющие операциями ключ шифра.
        //    /// </summary>
        //    /// <param name="hSafeKey">Дескриптор ключа шифра</param>
        //    /// <param name="dwParam">Параметр ключа для запроса</param>
        //    /// <param name="pbData">Указатель на буфер,если параметр - массив</param>
        //    /// <param name="pdwDataLen">Указатель на длину буфера данных</param>
        //    /// <param name="dwFlags">Управление выполнением функции. </param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptGetKeyParam(SafeKeyHandle hSafeKey, CryptGetKeyParamFlags dwParam, byte[] pbData, ref int pdwDataLen, int dwFlags)
        {
            bool Res = CryptoApi.CryptGetKeyParam(hSafeKey, dwParam, pbData, ref pdwDataLen, dwFlags);
            return ErrorHandler<bool>(Res, "CryptGetKeyParam");
        }

        //    /// <summary>
        //    /// Экспортирует ключ из криптографического провайдера в BLOB ключа.
        //    /// </summary>
        //    /// <param name="hKey">Дескриптор (handle) ключа, который будет экспортирован. Криптографический провайдер, который создал ключ, содержит ключ.</param>
        //    /// <param name="hExpKey">Дескриптор ключа для шифрования ключа, как правило, открытый ключ обменный, или 0. Если этот параметр равен нулю, недели криптографические ключи существуют, то далее закрытый ключ не шифруется, когда она передана из криптографического провайдера.</param>
        //    /// <param name="dwBlobType">Формат для экспортированного ключа.</param>
        //    /// <param name="dwFlags">Управляет операцией.</param>
        //    /// <param name="bData">Место, для хранения BLOB или NULL, если этот параметр NULL, то используется длина закодированного сообщения.</param>
        //    /// <param name="dwDataLen">Длина буфера данных в байтах.</param>
        //    /// <returns>Результат вызова функции экспорта.</returns>
        public int CryptExportKey(SafeKeyHandle hSafeKey, IntPtr hExpKey, uint dwBlobType, uint dwFlags, byte[] bData, ref uint dwDataLen)
        {
            int Res = CryptoApi.CryptExportKey(hSafeKey, hExpKey, dwBlobType, dwFlags, bData, ref dwDataLen);
            return ErrorHandler<int>(Res, "CryptExportKey");
        }

        //    /// <summary>
        //    /// Добавляет данные в указанный обыект Hash.
        //    /// </summary>
        //    /// <param name="hHash">Дескриптор хэша. </param>
        //    /// <param name="pbData">Указатель на буфер, содержит данные, чтобы вычислить хэш.</param>
        //    /// <param name="dwDataLen">Длина, в байтах, данных в буфере pbData.</param>
        //    /// <returns>Результат вызова функции хэширования.</returns>
        public int CryptHashData(IntPtr hHash, byte[] bData, uint dwDataLen, uint dwFlags)
        {
            return ErrorHandler<int>(() =>
                   {
                       return CryptoApi.CryptHashData(hHash, bData, dwDataLen, dwFlags);
                   });
        }

        //    /// <summary>
        //    /// Функция CryptImportPublicKeyInfo осуществляет импорт открытого ключа в криптопровайдер по его представлению в PublicKeyInfo структуре.
        //    /// </summary>
        //    /// <param name="hCryptProv">Дескриптор провайдера CSP.</param>
        //    /// <param name="dwCertEncodingType">Определяет тип кодирования.</param>
        //    /// <param name="pInfo">Определяет, открытый ключ, экспортированный в действующем криптографическом провайдере в формате абстрактного синтаксиса.</param>
        //    /// <param name="hKey">Дескриптор ключевой ссылки на зашифрованный объект, созданный этой функцией.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptImportPublicKeyInfo(SafeCryptProvHandle hCryptProv, MsgEncodingType dwCertEncodingType, IntPtr pInfo,
                                             ref SafeKeyHandle hKey)
        {
            bool Res = CryptoApi.CryptImportPublicKeyInfo(hCryptProv, dwCertEncodingType, pInfo, ref hKey);
            return ErrorHandler<bool>(Res, "CryptImportPublicKeyInfo");
        }

        //    /// <summary>
        //    /// Функция CryptSetKeyParam позволяет приложениям наладить различные операции ключи ключа шифра.
        //    /// </summary>
        //    /// <param name="hSafeKey">Дескриптор ключа шифра</param>
        //    /// <param name="dwParam">Параметр ключа для запроса</param>
        //    /// <param name="pbData">Указатель на данные параметра</param>
        //    /// <param name="dwFlags">Управляет выполнением функции.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptSetKeyParam(SafeKeyHandle hSafeKey, CryptGetKeyParamFlags dwParam, byte[] pbData, uint dwFlags)
        {
            return ErrorHandler<bool>(() =>
            {
                return CryptoApi.CryptSetKeyParam(hSafeKey, dwParam, pbData, dwFlags);
            });
        }

        //    /// <summary>
        //    /// Функция CryptEncrypt зашифровывает данные.
        //    /// </summary>
        //    /// <param name="hSafeKey">Дескриптор ключа, используемый для шифрования.</param>
        //    /// <param name="hHash">Дескриптор хэш-объекта. </param>
        //    /// <param name="final">Последний раздел данных, который должен быть зашифрован.</param>
        //    /// <param name="dwFlags">Параметр, который управляет выполнением функции.</param>
        //    /// <param name="pbData">Указатель на буфер данных, которые должны быть зашифрованы.</param>
        //    /// <param name="dwDataLen">Позволяет задать размер данных, которые должны быть зашифрованы по pbData буфер.</param>
        //    /// <param name="dwBufLen">Задает размер буфера.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptEncrypt(SafeKeyHandle hSafeKey, SafeKeyHandle hHash, bool final, uint dwFlags, byte[] pbData, ref int dwDataLen, int dwBufLen)
        {
            bool Res = CryptoApi.CryptEncrypt(hSafeKey, hHash, final, dwFlags, pbData, ref dwDataLen, dwBufLen);
            return ErrorHandler<bool>(Res, "CryptEncrypt");
        }
        public bool CryptEncrypt(SafeKeyHandle hSafeKey, SafeKeyHandle hHash, bool final, uint dwFlags, byte[] pbData, ref int dwDataLen, ref int dwBufLen)
        {
            bool Res = CryptoApi.CryptEncrypt(hSafeKey, hHash, final, dwFlags, pbData, ref dwDataLen, ref dwBufLen);
            return ErrorHandler<bool>(Res, "CryptEncrypt");
        }

        //    /// <summary>
        //    /// Функция CryptDecrypt расшифровывает зашифрованные данные.
        //    /// </summary>
        //    /// <param name="hSafeKey">Дескриптор ключа, используемый для расшифровки. Этот ключ task(одна из задач) из того же алгоритма, как ключ был произведён к шифровальным данным по CryptEncrypt.</param>
        //    /// <param name="hHash">Дескриптор хэш-объекта. </param>
        //    /// <param name="final">Последний раздел данных слал зашифровать.</param>
        //    /// <param name="dwFlags">Параметр, который управляет выполнением функции.</param>
        //    /// <param name="pbData">Указатель на буфер, который содержит зашифрованные данные.</param>
        //    /// <param name="pdwDataLen">Позволяет задать размер данных, содержащихся в pbData. При этом CryptDecrypt возвращает размер данных в буфере pbData.Если размер больше, чем размер буфера pbData, функция недостижима, устанавливает код состояния NTE_BAD_LEN, и возвращает размер, требуемый в pdwDataLen.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptDecrypt(SafeKeyHandle hSafeKey, SafeKeyHandle hHash, bool final, uint dwFlags, byte[] pbData, ref int pdwDataLen)
        {
            bool Res = CryptoApi.CryptDecrypt(hSafeKey, hHash, final, dwFlags, pbData, ref pdwDataLen);
            return ErrorHandler<bool>(Res, "CryptDecrypt");
        }

        //    /// <summary>
        //    /// Получает расширеный ключ сертификата.
        //    /// </summary>
        //    /// <param name="pCertContext">Указывает сертификатный контекст</param>
        //    /// <param name="dwFlags">Структура CERT_ENHKEY_USAGE</param>
        //    /// <param name="pUsage">Структура CERT_ENHKEY_USAGE (буфер дополнительных информат по ключу), если значения = CRYPT_FIND_USAGE_MATCH_FLAG.</param>
        //    /// <param name="pcbUsage">Размер буфера</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CertGetEnhancedKeyUsage(IntPtr pCertContext, uint dwFlags, IntPtr pUsage, out int pcbUsage)
        {
            bool Res = CryptoApi.CertGetEnhancedKeyUsage(pCertContext, dwFlags, pUsage, out pcbUsage);
            return ErrorHandler<bool>(Res, "CertGetEnhancedKeyUsage");

        }

        //    /// <summary>
        //    /// Функция CryptDecodeObject декодирует struct, которая использует один из типовых форматов структуры (PKCS#7, X.509)
        //    /// </summary>
        //    /// <param name="dwCertEncodingType">Указывает тип кодирования. Типы кодирования определены в Wincrypt.h</param>
        //    /// <param name="lpszStructType">Указывает тип кодируемой структуры, могут быть числовым идентификатором или имена констант </param>
        //    /// <param name="pbEncoded">Закодированная структура. </param>
        //    /// <param name="cbEncoded">Длина структуры</param>
        //    /// <param name="dwFlags">Определяет параметры функции. 0 или CRYPT_DECODE_NOCOPY_FLAG, CRYPT_DECODE_TO_BE_SIGNED_FLAG, CRYPT_DECODE_ALLOC_FLAG.</param>
        //    /// <param name="pvStructInfo">Указатель на буфер который получает информацию о структуре.</param>
        //    /// <param name="pcbStructInfo">Длина в байтах буфера, который получает информацию.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptDecodeObject(int dwCertEncodingType, IntPtr lpszStructType, IntPtr pbEncoded, uint cbEncoded, int dwFlags, IntPtr pvStructInfo, ref int pcbStructInfo)
        {
            bool Res = CryptoApi.CryptDecodeObject(dwCertEncodingType, lpszStructType, pbEncoded, cbEncoded, dwFlags, pvStructInfo, ref pcbStructInfo);
            return ErrorHandler<bool>(Res, "CryptDecodeObject");
        }
        public bool CryptDecodeObject(int dwCertEncodingType, string lpszStructType, byte[] pbEncoded, int cbEncoded, int dwFlags, byte[] pvStructInfo, ref int pcbStructInfo)
        {
            bool Res = CryptoApi.CryptDecodeObject(dwCertEncodingType, lpszStructType, pbEncoded, cbEncoded, dwFlags, pvStructInfo, ref pcbStructInfo);
            return ErrorHandler<bool>(Res, "CryptDecodeObject");
        }

        //    /// <summary>
        //    /// Функция  CertGetSubjectCertificateFromStore ищет в хранилище сертификат с указанным предметом.
        //    ///</summary>
        //    /// <param name="hCertStore">Указывает хранилище для поиска.</param>
        //    /// <param name="dwCertEncodingType">Кодирования типа используемого функцией.</param>
        //    /// <param name="pCertId">Указатель на структуру CERT_ID, который указывает, чтобы сертификат соответствовал.</param>
        //    /// <returns>Указатель на контекст сертификата, который соответствует указанному параметру в случае успеха. Если функция терпит неудачу, возвращает NULL.</returns>
        public IntPtr CertGetSubjectCertificateFromStore(IntPtr hCertStore, uint dwCertEncodingType, IntPtr pCertId)
        {
            return ErrorHandler<IntPtr>(() =>
            {
                return CryptoApi.CertGetSubjectCertificateFromStore(hCertStore, dwCertEncodingType, pCertId);
            });
        }

        //     /// <summary>
        //     /// Эта функция увеличивает каждый раз привязку для криптографического счетчика, связанного с вызовом конкретной AcquireContext функции, 
        //     /// которые возвращают дескриптор поставщика. Принадлежащие предмету сертификатов, этот дескриптор возвращается CryptAcquireCertificatePrivateKey и 
        //     /// map_key=CAPI.CRYPT_ACQUIRE_USE_PROV_INFO_FLAG, или этот дескриптор возвращается map_key=CAPI.NCryptOpenStorageProvider и map_key=CAPI.NCryptOpenKey.
        //     /// </summary>
        //     /// <param name="hProv">Дескриптор провайдера, полученного с помощью вызова CryptAcquireContext, свойственны провайдеру, который должен быть проверен.</param>
        //     /// <returns>Функция возвращается TRUE в случае успешного завершения и FALSE в случае неудачи.</returns>
        public bool CryptContextAddRef(IntPtr hProv, byte[] pdwReserved, uint dwFlags)
        {
            bool Res = CryptoApi.CryptContextAddRef(hProv, pdwReserved, dwFlags);
            return ErrorHandler<bool>(Res, "CryptContextAddRef");
        }

        //    /// <summary>
        //    /// Получает дескриптор определенного контейнера ключа.
        //    /// </summary>
        //    /// <param name="hCryptProv">Дескриптор получает доступ, криптографический провайдер выбранного контейнера ключа. </param>
        //    /// <param name="pszContainer">Указатель на строку, именованный завершающиеся/оканчивающиеся '0', указывает контейнера ключа.</param>
        //    /// <param name="pszProvider">Указатель на строку, именованный завершающиеся/оканчивающиеся '0', который является именем поставщика.</param>
        //    /// <param name="dwFlags">Параметры флагов.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptAcquireContext(out SafeCryptProvHandle hCryptProv, string pszContainer, string pszProvider,
                                       int dwProvType, uint dwFlags, IVellaTecTokenLogon tokenLogon)
        {
            bool Res = CryptoApi.CryptAcquireContext(out hCryptProv, pszContainer, pszProvider, dwProvType, dwFlags, tokenLogon?.FuncPinRequest, IntPtr.Zero);
            return ErrorHandler<bool>(Res, "CryptAcquireContext");
        }
        public bool CryptAcquireContext(ref SafeCryptProvHandle hProv, string pszContainer, string pszProvider,
                                      int dwProvType, CryptAcquireContextFlags dwFlags, IVellaTecTokenLogon tokenLogon)
        {
            bool Res = CryptoApi.CryptAcquireContext(ref hProv, pszContainer, pszProvider, dwProvType, dwFlags, tokenLogon?.FuncPinRequest, IntPtr.Zero);
            return ErrorHandler<bool>(Res, "CryptAcquireContext");
        }

        //    /// <summary>
        //    /// Функция CryptGetUserKey позволяет приложению захватить дескриптор для открытого ключом обмена, или ключа подписи. Хэндл может свободно/легко использоваться вместе с функциями CryptImportKey или CryptExportKey для импорта и экспорта ключей между криптографическими пользователями.
        //    /// </summary>
        //    /// <param name="hCryptProv">Дескриптор провайдера</param>
        //    /// <param name="dwKeySpec">Код опции выбирает специфичный ключ для криптографического провайдера</param>
        //    /// <param name="phUserKey">Дескриптор возвращаемого ключа</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptGetUserKey(SafeCryptProvHandle hCryptProv, CryptKeySpec dwKeySpec, out SafeKeyHandle phUserKey)
        {
            bool Res = CryptoApi.CryptGetUserKey(hCryptProv, dwKeySpec, out phUserKey);
            return ErrorHandler<bool>(Res, "CryptGetUserKey");
        }

        //    /// <summary>
        //    /// Функция CryptSetHashParam позволяет предприятиям настраивают различные операции хэширова.
        //    /// </summary>
        //    /// <param name="hHash">Дескриптор хэш-объекта, в котором необходимо установить параметр.</param>
        //    /// <param name="dwParam">Номер параметра для установки</param>
        //    /// <param name="buffer">Указатель на данные, которые устанавливают  этот параметр.</param>
        //    /// <param name="dwFlags">Зарезервирован. Этот параметр должен быть установлен в нуль.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptSetHashParam(SafeHashHandle hHash, CryptHashProperty dwParam, byte[] buffer, int dwFlags)
        {
            return ErrorHandler<bool>(() =>
            {
                return CryptoApi.CryptSetHashParam(hHash, dwParam, buffer, dwFlags);
            });
        }

        //    /// <summary>
        //    /// Функция CryptSetProvParam позволяет приложениям наладить различные операции CSP.
        //    /// </summary>
        //    /// <param name="hCryptProv">Дескриптор провайдера, полученного с помощью вызова CryptAcquireContext упоминая провайдера, который должен быть установлен.</param>
        //    /// <param name="dwParam">Номер параметра для установки</param>
        //    /// <param name="pbData">Указатель на данные, инициализирующие параметр.</param>
        //    /// <param name="dwFlags">Зарезервирован. Этот параметр должен быть установлен в нуль.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptSetProvParam(SafeCryptProvHandle hCryptProv, CryptProvParam dwParam, byte[] pbData, int dwFlags)
        {
            bool Res = CryptoApi.CryptSetProvParam(hCryptProv, dwParam, pbData, dwFlags);
            return ErrorHandler<bool>(Res, "CryptSetProvParam");
        }
        public bool CryptSetProvParam(SafeHandle safeProvHandle, CryptProvParam dwParam, byte[] pbData, int dwFlags)
        {
            return ErrorHandler<bool>(() =>
            {
                return CryptoApi.CryptSetProvParam(safeProvHandle, dwParam, pbData, dwFlags);
            });
        }

        //    /// <summary>
        //    /// Функция CryptGenKey генерирует случайный сеансовый ключ или пары открытых и закрытых ключей.
        //    /// </summary>
        //    /// <param name="hProv">Дескриптор провайдера</param>
        //    /// <param name="algid">Идентификатор алгоритма ключа для генерации.</param>
        //    /// <param name="dwFlags">Тип созданного ключа.</param>
        //    /// <param name="phKey">Указатель на обработчика ключа</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool CryptGenKey(SafeCryptProvHandle hCryptProv, int algid, CryptGenKeyTypes dwFlags, out SafeKeyHandle phKey)
        {
            bool Res = CryptoApi.CryptGenKey(hCryptProv, algid, dwFlags, out phKey);
            return ErrorHandler<bool>(Res, "CryptGenKey");
        }

        //    /// <summary>
        //    /// Получает строковое представление объекта идентификатора алгоритма.
        //    /// </summary>
        //    /// <param name="dwAlgId">Уникальное значение ИД алгоритма.</param>
        //    /// <returns>Строка с именем объекта идентификатора или null, в случае ошибки.</returns>
        public string CertAlgIdToOID(uint dwAlgId)
        {
            return ErrorHandler<string>(() =>
            {
                return Marshal.PtrToStringAnsi(CryptoApi.CertAlgIdToOID(dwAlgId));
            });
        }

        //    /// <summary>
        //    /// Высвобождает контекст лист отзыва сертификатов.
        //    /// </summary>
        public void CertFreeCRLContext(IntPtr handle)
        {
            ErrorHandler<bool>(() =>
            {
                return CryptoApi.CertFreeCRLContext(handle);
            });
        }

        //    /// <summary>
        //    /// Функция CryptQueryObject извлекает информацию объектов, поставляемых в памяти, файл или хранилище сертификатов
        //    /// </summary>
        //    /// <param name="dwObjectType">Тип поставляемого объекта.</param>
        //    /// <param name="pvObject">Указывает на объект.</param>
        //    /// <param name="dwExpectedContentTypeFlags">Этот параметр относится только к типу CERT_QUERY_OBJECT_FILE. Оба может быть CERT_QUERY_CONTENT_FLAG_ALL или одно или более следующих флагов.</param>
        //    /// <param name="dwExpectedFormatTypeFlags">Типы объекта информации запрашиваются.</param>
        //    /// <param name="dwFlags">Этот параметр не используется и должен быть равен нулю.</param>
        //    /// <param name="pdwMsgAndCertEncodingType">Указатель на DWORD, говорит о том, что в комбинированном типе кодирования сообщений и сертификата, только если pdwContentType является одним из следующих: CERT_QUERY_CONTENT_CERT, CERT_QUERY_CONTENT_CTL, CERT_QUERY_CONTENT_SERIALIZED_CERT, CERT_QUERY_CONTENT_SERIALIZED_CTL или CERT_QUERY_CONTENT_SERIALIZED_CRL.</param>
        //    /// <param name="pdwContentType">Указатель на DWORD, описывает тип содержимого в DWORD для чёткости: CERT_QUERY_CONTENT_CERT, CERT_QUERY_CONTENT_CTL, CERT_QUERY_CONTENT_CRL, CERT_QUERY_CONTENT_SERIALIZED_STORE, CERT_QUERY_CONTENT_SERIALIZED_CERT, CERT_QUERY_CONTENT_SERIALIZED_CTL, CERT_QUERY_CONTENT_SERIALIZED_CRL, CERT_QUERY_CONTENT_PKCS7_SIGNED, CERT_QUERY_CONTENT_PKCS7_UNSIGNED, CERT_QUERY_CONTENT_PKCS7_SIGNED_EMBED, CERT_QUERY_CONTENT_PKCS10, CERT_QUERY_CONTENT_PFX, CERT_QUERY_CONTENT_CERT_PAIR.</param>
        //    /// <param name="phCertStore">Указатель a memory-system хранилище сертификатов.</param>
        //    /// <param name="phMsg">Не используется</param>
        //    /// <param name="ppvContext">Указатель на DWORD, который возвращает контекст. Это может быть сертификация контекст, свяжите контекст прейскуранта, или лист отзыва сертификатов (CRL) комбинационный, в зависимости от возвращаемых данных типа.</param>
        //    /// <returns>True - Успех, false - неудачно.</returns>
        public bool CryptQueryObject(CertQueryObjectType dwObjectType, IntPtr pvObject, ExpectedContentTypeFlags dwExpectedContentTypeFlags,
                                      ExpectedFormatTypeFlags dwExpectedFormatTypeFlags, int dwFlags,
                                      IntPtr pdwMsgAndCertEncodingType, IntPtr pdwContentType, IntPtr pdwFormatType,
                                      ref IntPtr phCertStore, IntPtr phMsg, ref IntPtr ppvContext)
        {
            bool Res = CryptoApi.CryptQueryObject(dwObjectType, pvObject, dwExpectedContentTypeFlags, dwExpectedFormatTypeFlags, dwFlags,
                                                  pdwMsgAndCertEncodingType, pdwContentType, pdwFormatType, ref phCertStore, phMsg, ref ppvContext);
            return ErrorHandler<bool>(Res, "CryptQueryObject");

        }
        public bool CryptQueryObject(CertQueryObjectType dwObjectType, IntPtr pvObject, ExpectedContentTypeFlags dwExpectedContentTypeFlags, ExpectedFormatTypeFlags dwExpectedFormatTypeFlags,
                                    int dwFlags, IntPtr pdwMsgAndCertEncodingType, IntPtr pdwContentType, IntPtr pdwFormatType, IntPtr phMsg, ref IntPtr ppvContext)
        {
            bool Res = CryptoApi.CryptQueryObject(dwObjectType, pvObject, dwExpectedContentTypeFlags, dwExpectedFormatTypeFlags, dwFlags, 
                                                  pdwMsgAndCertEncodingType, pdwContentType, pdwFormatType, IntPtr.Zero, phMsg, ref ppvContext);
            return ErrorHandler<bool>(Res, "CryptQueryObject");
        }

        //    /// <summary>
        //    /// Запрашивает информация ассоциации OID для типа ключа и значения ключа.
        //    /// Стандартная версия ANSI этой функции.
        //    /// </summary>
        //    /// <param name="dwKeyType">Тип ключа, который можно использовать для выбора соответствующей ассоциации информации OID.</param>
        //    /// <param name="pvKey">Указатель на ключ, содержащий один из следующих типов данных (CRYPT_OID_INFO_OID_KEY, CRYPT_OID_INFO_NAME_KEY, CRYPT_OID_INFO_ALGID_KEY, и CRYPT_OID_INFO_SIGN_KEY).</param>
        //    /// <param name="dwGroupId">Указывает группу OID атрибутов для поиска. Может быть нулевым.</param>
        //    /// <returns>В случае ошибки возвращается NULL, выяснить причину можно вызвав GetLastError.</returns>
        public IntPtr CryptFindOIDInfo(int dwKeyType, IntPtr pvKey, int dwGroupId)
        {
            return ErrorHandler<IntPtr>(() =>
                   {
                       return CryptoApi.CryptFindOIDInfo(dwKeyType, pvKey, dwGroupId);
                   });
        }
        //    /// <summary>
        //    /// Функция  CertFindExtension ищет расширение индентификатора объекта в расширении, которые содержат кодированные индентификаторы.
        //    /// </summary>
        //    /// <param name="pszObjId">Указывает на строку OID.</param>
        //    /// <param name="cExtensions">Кол-во расширений.</param>
        //    /// <param name="rgExtensions">Массив указателей на структуры CERT_EXTENSION. Кол-во элементов объясняется параметром cExtensions.</param>
        //    /// <returns>Указатель на расширение или NULL если расширение не найдено.</returns>
        public IntPtr CertFindExtension(string pszObjId, int cExtensions, IntPtr rgExtensions)
        {
            return ErrorHandler<IntPtr>(() =>
            {
                return CryptoApi.CertFindExtension(pszObjId, cExtensions, rgExtensions);
            });
        }

        //    /// <summary>
        //    /// Получает список хранилищ токенов.
        //    /// </summary>
        //    /// <param name="pvStorages">Указатель на буфер для списка хранилищ.</param>
        //    /// <param name="pcbData">Размер буфера в байтах.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool GetTokenStorages(IntPtr pvStorages, ref int pcbData)
        {
            bool Res = CryptoApi.GetTokenStorages(pvStorages, ref pcbData);
            return ErrorHandler<bool>(Res, "GetTokenStorages");
        }

        //    /// <summary>
        //    /// Получает первый сертификат токена.
        //    /// </summary>
        //    /// <param name="pTokenInfo">Уникальная информация о токене.</param>
        //    /// <returns>Хэндл контекста сертификата.</returns>
        public SafeCertContextHandle GetFirstTokenCertificate(ref CommonStructure.TokenInfo pTokenInfo)
        {
            SafeCertContextHandle Res = CryptoApi.GetFirstTokenCertificate(ref pTokenInfo);
            return ErrorHandler<SafeCertContextHandle>(Res, "GetFirstTokenCertificate");
        }

        //    /// <summary>
        //    /// Функция  CryptSignAndEncodeCertificate открывает объект сертификата X509 для последующего подписания или кодирования. CryptSignAndEncodeCertificate используется внутри CertCreateSelfSignCertificate.
        //    /// </summary>
        //    /// <param name="hCryptProvOrNCryptKey">Указывает дескриптор криптографического провайдера или NCryptKey, который будет использоваться для подписания сертификата.</param>
        //    /// <param name="dwCertEncodingType">Кодирование типа используемый функцией.</param>
        //    /// <param name="lpszStructType">Типы тестового сертификата X509.</param>
        //    /// <param name="pvStructInfo">Указывает указатель на структуру CERT_INFO.</param>
        //    /// <param name="pvHashAuxInfo">Параметр не используется и должен быть равен нулю.</param>
        //    /// <param name="pbEncoded">Указывает буфер для сохранения закодированного и подписанного сертификата. Если ноль, функция пишет длину буфера для сохранения закодированного подписанного сертификата в pcbEncoded и возвращает TRUE. </param>
        //    /// <param name="pcbEncoded">Размер буфера закодированного подписанного сертификата. В случае успешного возвращает число байт, записанных в pbEncoded. Значение может варьироваться в зависимости от закодированного сертификата.</param>
        //    /// <returns>True - Успех, false - неудачно.</returns>
        public bool CryptSignAndEncodeCertificate(SafeCryptProvHandle hCryptProvOrNCryptKey, int dwKeySpec, int dwCertEncodingType, int lpszStructType,
                                                IntPtr pvStructInfo, IntPtr pSignatureAlgorithm, IntPtr pvHashAuxInfo, byte[] pbEncoded, ref int pcbEncoded)
        {
            bool Res = CryptoApi.CryptSignAndEncodeCertificate(hCryptProvOrNCryptKey, dwKeySpec, dwCertEncodingType, lpszStructType,
                                                               pvStructInfo, pSignatureAlgorithm, pvHashAuxInfo, pbEncoded, ref pcbEncoded);
            return ErrorHandler<bool>(Res, "CryptSignAndEncodeCertificate");
        }

        public byte[] GetEncodedDateTime(DateTime dt)
        {
            CommonStructure.FILETIME fileTime = new CommonStructure.FILETIME();
            long lgFileTime = dt.ToFileTimeUtc();

            fileTime.dwLowDateTime = (int)(lgFileTime & 0xFFFFFFFF);
            fileTime.dwHighDateTime = (int)(lgFileTime >> 32);
            int cbEncodeData = 0;
            using(var cbPointer = new SafeLocalAllocHandle(Marshal.SizeOf(fileTime)))
            {
                Marshal.StructureToPtr(fileTime, cbPointer.DangerousGetHandle(), false);

                if (CryptEncodeObject(CommonConst.MyEncodingType, CryptConstants.OID_SIGNING_TIME, cbPointer.DangerousGetHandle(), null, ref cbEncodeData))
                {
                    byte[] bEncodeData = new byte[cbEncodeData];
                    if (CryptEncodeObject(CommonConst.MyEncodingType, CryptConstants.OID_SIGNING_TIME, cbPointer.DangerousGetHandle(), bEncodeData, ref cbEncodeData))
                    {
                        return bEncodeData;
                    }
                }
            }
              
            return null;
        }

        #endregion

        #region Работа с хранилищем TXPackage_v2
        //    /// <summary>
        //    /// Открывает контекст токена.
        //    /// </summary>
        //    /// <param name="phProv">Хэндл открытого провайдера</param>
        //    /// <param name="pTokenInfo">Уникальная информация о токене.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool TokenAcquireContext(out SafeCryptProvHandle phProv, ref CommonStructure.TokenInfo pTokenInfo, IVellaTecTokenLogon tokenLogon)
        {
            bool Res = CryptoApi.TokenAcquireContext(out phProv, ref pTokenInfo, tokenLogon?.FuncPinRequest, IntPtr.Zero);
            return ErrorHandler<bool>(Res, "TokenAcquireContext");
        }

        //    /// <summary>
        //    /// Поиск ключа контейнера.
        //    /// </summary>
        //    /// <param name="hProv">Хэндл открытого провайдера</param>
        //    /// <param name="pszKeyId">Уникальный ИД контейнера.</param>
        //    /// <param name="phKey">Указатель указывает на хэндл ключа.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool TokenFindKeyById(SafeCryptProvHandle hProv, string pszKeyId, out SafeKeyHandle phKey)
        {
            bool Res = CryptoApi.TokenFindKeyById(hProv, pszKeyId, out phKey);
            return ErrorHandler<bool>(Res, "TokenFindKeyById");
        }
        public bool TokenFindKeyById(SafeCryptProvHandle hProv, string pszKeyId)
        {
            return ErrorHandler<bool>(() =>
                   {
                       return CryptoApi.TokenFindKeyById(hProv, pszKeyId, IntPtr.Zero);
                   });
        }

        //    /// <param name="hProv">указатель контекста криптопровайдера. Криптопровайдер поиска и создания контейнер ключа.</param>
        //    /// <param name="Algid">Описывает тип генерируемого ключа.</param>
        //    /// <param name="pszKeyId"> содержит закрытый номер ключевого контейнера.</param>
        //    /// <param name="phKey">Указатель на возвращаемый ключевой данный.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool TokenGenerateKeyPair(SafeCryptProvHandle hProv, int Algid, string pszKeyId, out SafeKeyHandle phKey)
        {
            bool Res = CryptoApi.TokenGenerateKeyPair(hProv, Algid, pszKeyId, out phKey);
            return ErrorHandler<bool>(Res, "TokenGenerateKeyPair");
        }

        //    /// <param name="hKey">Указатель указывает на хэндл ключа.</param>
        //    /// <param name="pbDn">Указатель на имя субъекта. Указывает на BLOB, который содержит закодированные данные ИМЯ КРИТЕРИЯ УСПЕШНОГО ЗАВЕРШЕНИЯ.</param>
        //    /// <param name="dwDnLen">Указатель на имя субъекта. Указывает на BLOB, который содержит закодированные данные ИМЯ КРИТЕРИЯ УСПЕШНОГО ЗАВЕРШЕНИЯ.</param>
        //    /// <param name="pbAttr">Указатель на набор атрибутов Атрибуты дополняет информацию, содержащуюся в запросе на подпись сертификата, например Password challenge.Указывает на BLOB, который содержит закодированные данные PKCS #9 в формате CRI атрибутов подписи</param>
        //    /// <param name="dwAttrLen">Указатель на набор атрибутов Атрибуты дополняет информацию, содержащуюся в запросе на подпись сертификата, например Password challenge.Указывает на BLOB, который содержит закодированные данные PKCS #9 в формате CRI атрибутов подписи</param>
        //    /// <param name="pbExt">Указатель на набор расширений. Каждый атрибут в формате набора атрибутов содержит набор расширений, которые включены в атрибуты PKCS #9 extensionRequest.</param>
        //    /// <param name="dwExtLen">Указатель на набор расширений. Каждый атрибут в формате набора атрибутов содержит набор расширений, которые включены в атрибуты PKCS #9 extensionRequest.</param>
        //    /// <param name="pbRequest">Указатель на блок перемещения данных.Указывает на BLOB, который содержит закодированные данные PKCS 10 в формате запроса на подпись сертификата.</param>
        //    /// <param name="pcbRequest">Указатель на перемещаемый блок размеров данных.Размер.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool TokenCreateCSR(SafeKeyHandle hKey, IntPtr pbDn, int dwDnLen, IntPtr pbAttr, int dwAttrLen, IntPtr pbExt, int dwExtLen, ref IntPtr pbRequest, ref int pcbRequest)
        {
            bool Res = CryptoApi.TokenCreateCSR(hKey, pbDn, dwDnLen, pbAttr, dwAttrLen, pbExt, dwExtLen, ref pbRequest, ref pcbRequest);
            return ErrorHandler<bool>(Res, "TokenCreateCSR");
        }

        //    /// <param name="hProv">Incoming</param>
        //    /// <param name="pszCertThumb"> параметр. Уникальный номер по thumbprint контейнера сертификата.</param>
        //    /// <param name="pbData">Указатель на данные для подписания.</param>
        //    /// <param name="dwDataLen">Длинa данных</param>
        //    /// <param name="pbSignedData"> Указывает на установленные данные. BLOB содержит закодированные данные PKCS #7.</param>
        //    /// <param name="pcbSignedData">Указывает на данные bloob размера.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool TokenPkcs7SignData(SafeCryptProvHandle hProv, string pszCertThumb, byte[] pbData, int dwDataLen, ref IntPtr pbSignedData, ref int pcbSignedData)
        {
            bool Res = CryptoApi.TokenPkcs7SignData(hProv, pszCertThumb, pbData, dwDataLen, ref pbSignedData, ref pcbSignedData);
            return ErrorHandler<bool>(Res, "TokenPkcs7SignData");
        }

        //    /// <summary>
        //    /// Функция CertComparePublicKeyInfo проверяет является ли PublicKey объект (сертификат) похож на dwCertEncodingType субъект.
        //    /// </summary>
        //    /// <param name="dwCertEncodingType">Кодирования типа используемый функцией.</param>
        //    /// <param name="pPublicKey1">Указатель на struct открытого ключа с кодированием 1 (В памяти).</param>
        //    /// <param name="pPublicKey2">Указатель на struct открытого ключа с кодированием 2 (В сертификате).</param>
        //    /// <returns> Если открытый ключ объект идентичного субъекта, возвращается ненулевое значение. Если открытый ключ объект не - то субъект, возвращается ноль...</returns>
        public bool CertComparePublicKeyInfo(int dwCertEncodingType, ref CommonStructure.CERT_PUBLIC_KEY_INFO pPublicKey1, ref CommonStructure.CERT_PUBLIC_KEY_INFO pPublicKey2)
        {
            bool Res = CryptoApi.CertComparePublicKeyInfo(dwCertEncodingType, ref pPublicKey1, ref pPublicKey2);
            return ErrorHandler<bool>(Res, "CertComparePublicKeyInfo");

        }

        //    /// <summary>
        //    /// Добавляет расширенные данные или обновляет уже существующие данные в контексте.
        //    /// </summary>
        //    /// <param name="pCertContext">Контекст, используемый для расширения свойств.</param>
        //    /// <param name="dwPropId">Идентификатор свойства, которое должно быть задано. С Щвойствами сертификата </param>
        //    /// <param name="dwFlags">Флаги</param>
        //    /// <param name="pvData">Указывает на данные.</param>
        //    /// <returns>Значение TRUE при выполнении или FALSE в противном случае.</returns>
        public bool CertSetCertificateContextProperty(IntPtr pCertContext, int dwPropId, int dwFlags, ref CommonStructure.CRYPT_KEY_PROV_INFO pvData)
        {
            bool Res = CryptoApi.CertSetCertificateContextProperty(pCertContext, dwPropId, dwFlags, ref pvData);
            return ErrorHandler<bool>(Res, "CertSetCertificateContextProperty");
        }

        //    /// <summary>
        //    /// Открывает хранилище токена. 
        //    /// </summary>
        //    /// <param name="pTokenInfo">Уникальная информация о токене.</param>
        //    /// <returns>Хэндл хранилища токена.</returns>
        public StoreHandle OpenSingleTokenStore(ref CommonStructure.TokenInfo pTokenInfo)
        {
            StoreHandle Res = CryptoApi.OpenSingleTokenStore(ref pTokenInfo);
            return ErrorHandler<StoreHandle>(Res, "OpenSingleTokenStore");
        }


        //    /// <summary>
        //    /// Установить сертификат в хранилище
        //    /// </summary>
        //    /// <param name="hProv">Дескриптор криптопровайдера</param>
        //    /// <param name="pszKeyId">Уникальный номер по thumbprint контейнера сертификата.</param>
        //    /// <param name="pCertContext">Указывает структуру CERT_INFO с данными сертификата.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool TokenInstallCertificate(SafeCryptProvHandle hProv, string pszKeyId, IntPtr pCertContext)
        {
            return ErrorHandler<bool>(() =>
            {
                return CryptoApi.TokenInstallCertificate(hProv, pszKeyId, pCertContext);
            });
        }

        //    /// <param name="hProv">Дескриптор криптопровайдера</param>
        //    /// <param name="pszKeyId">Уникальный контейнера сертификата.</param>
        //    /// <returns>True-Успех,false-неудачно</returns>
        public bool TokenDeleteObjectsExceptForOne(SafeCryptProvHandle hProv, string pszKeyId)
        {
            return ErrorHandler<bool>(() =>
                   {
                       return CryptoApi.TokenDeleteObjectsExceptForOne(hProv, pszKeyId);
                   });
        }

        //    /// <summary>
        //    /// Функция CertNameToStr преобразует закодированное имя X.509 в строковое представление.
        //    /// </summary>
        //    /// <param name="dwCertEncodingType">Кодирования типа используемый функцией..</param>
        //    /// <param name="pName">Указатель на CERT_NAME_BLOB, который содержит закодированное имя.</param>
        //    /// <param name="dwStrType">Тип строкового представления, которое будет создаваться.</param>
        //    /// <returns>Строковое представление имени.</returns>
        public string CertNameToStr(int dwCertEncodingType, ref CommonStructure.CRYPTOAPI_BLOB pName, CertNameStrTypeAndFlags dwStrType)
        {
            int cchStr = CryptoApi.CertNameToStr(dwCertEncodingType, ref pName, dwStrType, IntPtr.Zero, 0);
            StringBuilder szStr = new StringBuilder(cchStr);
            CryptoApi.CertNameToStr(dwCertEncodingType, ref pName, dwStrType, szStr, cchStr);
            return szStr.ToString();
        }

        //    /// <summary>
        //    /// Формирует строковое представление имени субъекта или издателя сертификата. 
        //    /// </summary>
        //    /// <param name="pCertContext">Указатель на контекст сертификата</param>
        //    /// <param name="dwType">Тип сертификата</param>
        //    /// <param name="dwFlags">По умолчанию.</param>
        //    /// <param name="pvTypePara">Пустой указатель если dwType = CERT_NAME_VALUE_TYPE|CERT_NAME_ISSUER_FLAG</param>
        //    /// <returns>Строковое представление имени.</returns>
        public string CertGetNameString(IntPtr pCertContext, int dwType, int dwFlags, [MarshalAs(UnmanagedType.LPStr)]string pvTypePara)
        {
            int cchNameString = CryptoApi.CertGetNameString(pCertContext, dwType, dwFlags, pvTypePara, null, 0);
            var pszNameString = new byte[cchNameString];

            CryptoApi.CertGetNameString(pCertContext, dwType, dwFlags, pvTypePara, pszNameString, cchNameString);

            return CodePagesEncodingProvider.Instance.GetEncoding(1251).GetString(pszNameString).Replace("\x00", "");
        }

        //    /// <summary>
        //    /// The CryptUIWizImport функция импортирует сертификаты или список отзыва сертификатов (CRL) в выбранное хранилище сертификатов. 
        //    /// </summary>
        //    /// <param name="dwFlags">Набор bit-флагов, указывающих проверку сертификата , автоматическое выбор кабинета сертификата и любые схемы файла разрешить.</param>
        //    /// <param name="hwndParent">Дескриптор окна. Функции, которые создают пользовательского интерфейса используют этот дескриптор в качестве родительского окна.</param>
        //    /// <param name="pwszWizardTitle">Укажите уникальное заголовок диалогового окна. Если этот параметр равен NULL (по умолчанию), заголовок «Справочник по сертификатам».</param>
        //    /// <param name="pImportSrc">Источник сертификат , что пользователь пытается нажмите. Это определяется как структура типов файла, сертификат блокировки, закрытый ключ блокировки и списка отзыва сертификатов (CRL). Если значение равно NULL, пользователь впервые просматривает файлы, чтобы определить место, где источник сертификат находится.</param>
        //    /// <param name="hCertStore">Хранилище сертификации , которые будут использоваться для успешного завершения. несколько файлов можно импортировать на одной операции. Если значение равно NULL и должен быть receving места хранения, однако один источник сертификат находится в файле – сертификат хранения может быть выбран автоматически в успешном завершении на pdwStoreCount. Однако, если источник не имеет сертификата (например, список отзыва сертификатов (CRL)), и нет назначают хранилища сертификатов, он будет пользователь должен выбрать получения хранилища.</param>
        public bool CryptUIWizImport(int dwFlags,
                                       IntPtr hwndParent,
                                       IntPtr pwszWizardTitle,
                                       ref CommonStructure.CRYPTUI_WIZ_IMPORT_SRC_INFO pImportSrc,
                                       StoreHandle hCertStore)
        {
            bool Res = CryptoApi.CryptUIWizImport(dwFlags, hwndParent, pwszWizardTitle, ref pImportSrc, hCertStore);
            return ErrorHandler<bool>(Res, "CryptUIWizImport");
        }

        //    /// <summary>
        //    /// Получение полной информации по токену
        //    /// </summary>
        //    /// <param name="pTokenInfo">Уникальная информация о токене.</param>
        //    /// <param name="pvData">Заполняемая функцией структура с информацией о хранилище.</param>
        public unsafe bool GetFullTokenInfo(ref CommonStructure.TokenInfo pTokenInfo, ref CommonStructure.StorageInfo pvData)
        {
            int pcbData = default(int);
            if (!CryptoApi.TokenGetFullInfo(ref pTokenInfo, null, ref pcbData))
            {
                return false;
            }
            byte[] data = new byte[pcbData];
            if (!CryptoApi.TokenGetFullInfo(ref pTokenInfo, data, ref pcbData))
            {
                return false;
            }
            fixed (byte* ptr = data)
            {
                pvData = (CommonStructure.StorageInfo)Marshal.PtrToStructure((IntPtr)ptr, typeof(CommonStructure.StorageInfo));
            }
            return true;
        }

        //    /// <summary>
        //    /// Проверка доступности алгоритма.
        //    /// </summary>
        //    /// <param name="pTokenInfo">Уникальная информация о токене.</param>
        //    /// <returns>Доступные алгоритмы.</returns>
        public CryptAlgorithmFlags CheckSupportedAlgorithms(ref CommonStructure.TokenInfo pTokenInfo)
        {
            return CryptoApi.CheckSupportedAlgorithms(ref pTokenInfo);
        }
        #endregion

    }
}

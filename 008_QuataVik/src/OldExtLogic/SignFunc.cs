/*
 * Signs PDF documents fetched from a server with an X.509 certificate, using iTextSharp for the
 * PDF signature structure and SignedCms for the PKCS#7 blob, then uploads the results. ProcessSign
 * gets the certificate and a list of signature requests, then sends each request to
 * ProcessDocumentItem or ProcessContractItem depending on the profile status. Each of those
 * downloads the bytes, signs them through ProcessDocumentSignature or ProcessContractSignature,
 * uploads the output and may store the signing profile. Both signing paths finish through
 * BuildSignature and SignMsg. Working buffers and the field-name counter live in instance fields,
 * so one instance should process one document at a time.
 */
using System.Drawing;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Text;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Security.Cryptography.X509Certificates;
using NLog;
using QuataVik.Properties;
using BaseFont = iTextSharp.text.pdf.BaseFont;
using Image = iTextSharp.text.Image;
using Rectangle = iTextSharp.text.Rectangle;

namespace QuataVik.OldExtLogic;

internal class SignFunc
{
    /// <summary>
    /// Owning form that provides certificate, network, file-log and dialog helpers; every step
    /// reports progress through it.
    /// </summary>
    private readonly MainForm _mainForm;
    /// <summary>
    /// Downloaded PDF bytes for the current request, overwritten by each ReadData call.
    /// </summary>
    private byte[] _sourceData;
    /// <summary>
    /// Signed (or unchanged, if already signed) bytes for the current request; this is what gets
    /// uploaded.
    /// </summary>
    private byte[] _outputData;
    /// <summary>
    /// Output of the most recent placement pass in ProcessContractSignature; each pass reads it as
    /// input so that the signatures accumulate.
    /// </summary>
    private byte[] _latestSignedFile;
    /// <summary>
    /// Suffix for generated signature field names. It is never reset, so names keep increasing
    /// across documents handled by this instance.
    /// </summary>
    private int _signatureCounter = 1;

    /// <summary>
    /// Only stores the form reference; the try/catch just logs, so the instance is still created if
    /// the assignment throws.
    /// </summary>
    internal SignFunc(MainForm mForm)
    {
        try
        {
            _mainForm = mForm;
        }
        catch (Exception e)
        {
            logger.Error(e);
        }
    }

    /// <summary>
    /// Passes the request's settings on as a CertProcessInfo to the certificate helper; returns
    /// false and logs if anything throws.
    /// </summary>
    internal async Task<bool> ViewCertificateInfo(SignProcessInfo signProcInfo)
    {
        try
        {
            CertProcessInfo certProcInfo = signProcInfo;
            return await _mainForm.CertFunc.ViewCertificateInfo(certProcInfo);
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return false;
        }
    }

    /// <summary>
    /// Runs one whole signing session and returns true once a certificate was found and the request
    /// list was handled, even if fetching the list failed. That failure is reported only through
    /// Dlg.SetComplete(false). A missing certificate or an exception returns false; the exception
    /// path also sets ReturnValue to ErrorDataProcess.
    /// </summary>
    internal async Task<bool> ProcessSign(SignProcessInfo signProcInfo)
    {
        try
        {
            var bSuccess = true;
            var bSave = true;

            var expireDate = string.Empty;
            var cName = string.Empty;
            X509Certificate2 sCertificate = null;

            var sigRequestList = new List<SignatureRequest>();
            _mainForm.WriteLogItem(LogFlag.SignInit, []);
            // Starts from a null certificate; the helper selects or loads one from the process
            // info, and a null result ends the session.
            sCertificate = await _mainForm.CertFunc.GetCerfificate(sCertificate, signProcInfo);
            if (sCertificate != null)
            {
                if (signProcInfo.InfoMsg)
                    _mainForm.StartInfoDlg();

                _mainForm.WriteLogItemStatus(LogFlag.Success);
                if (_mainForm.CertFunc.GetCertificateName(ref sCertificate, ref cName))
                    _mainForm.WriteLogItem(LogFlag.SignCertificate, [cName]);
                // Only a notice is logged when the expiration check fails; signing still goes
                // ahead with this certificate.
                if (!_mainForm.CertFunc.CheckCertificateExpirationDate(ref sCertificate, ref signProcInfo, ref expireDate))
                    _mainForm.WriteLogItem(LogFlag.SignCertificateNotify, [expireDate]);

                _mainForm.IoFunc.WriteLogFile("Certificate", sCertificate.Subject);

                _mainForm.WriteLogItem(LogFlag.SignIdList, []);
                if (await _mainForm.NetFunc.GetSignatureIdList(signProcInfo, sigRequestList))
                {
                    var idListLen = sigRequestList.Count;
                    _mainForm.IoFunc.WriteLogFile("IDList", idListLen.ToString());
                    _mainForm.WriteLogItemStatus(LogFlag.Success);

                    // The progress bar is reset to 0 before the loop and forced to 100 after it;
                    // the per-item methods do not move it.
                    _mainForm.UpdateProgressBar(0, 100);
                    for (var i = 0; i < idListLen; i++)
                    {
                        var signRequestItem = sigRequestList[i];
                        var docState = RequestState.Unknown;
                        // Any status other than Sign or Contract marks the item as Error without
                        // downloading it.
                        switch (signProcInfo.Status)
                        {
                            case SignProfileType.Sign:
                                docState = await ProcessDocumentItem(sCertificate, signProcInfo, signRequestItem, i, idListLen, bSave);
                                break;
                            case SignProfileType.Contract:
                                docState = await ProcessContractItem(sCertificate, signProcInfo, signRequestItem, i, idListLen, bSave);
                                break;
                            default:
                                docState = RequestState.Error;
                                break;
                        }

                        // After the first successful item, bSave is false for all later items, so
                        // the signature profile is stored at most once per session.
                        if (docState == RequestState.Success)
                            bSave = false;

                        // Every result is sent back to the server except contract successes, which
                        // are skipped here.
                        if (signProcInfo.Status != SignProfileType.Contract || docState != RequestState.Success)
                            await _mainForm.NetFunc.SetRequestState(signRequestItem.IdRequest, signProcInfo, docState);
                    }
                    _mainForm.UpdateProgressBar(100);
                }
                else
                {
                    _mainForm.IoFunc.WriteLogFile("IDList", "0");
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                    logger.Error("GetSignatureIdList returned false.");
                    bSuccess = false;
                }
                _mainForm.Dlg.SetComplete(bSuccess);
                return true;
            }
            _mainForm.IoFunc.WriteLogFile("Certificate", "0");
            _mainForm.WriteLogItemStatus(LogFlag.Error);
            logger.Error("Certificate is null in ProcessSign.");
            bSuccess = false;
            _mainForm.Dlg.SetComplete(false);
            logger.Error("ProcessSign returning false.");
            return false;
        }
        catch (Exception e)
        {
            _mainForm.ReturnValue = ReturnValueFlag.ErrorDataProcess;
            _mainForm.WriteLogItemStatus(LogFlag.Error);
            logger.Fatal(e);
            return false;
        }
    }

    /// <summary>
    /// Handles one plain-document request: download, sign, upload, tag and maybe save the profile.
    /// Returns Success only if both download and upload succeeded; an already signed file counts as
    /// a success and is uploaded unchanged. Any exception is logged and turned into Error.
    /// </summary>
    internal async Task<RequestState> ProcessDocumentItem(X509Certificate2 sCertificate, SignProcessInfo signProcInfo, SignatureRequest signRequestItem, int iIndex, int iMax, bool bSaveSignature)
    {
        try
        {
            // iIndex is zero-based, so the dialog and log show 1-based positions, such as "3 of
            // 10" for iIndex 2 and iMax 10.
            _mainForm.Dlg.SetInfoDlgText(iIndex + 1, iMax);
            _mainForm.IoFunc.WriteLogFile("Document", signRequestItem.IdDocument.ToString());
            object[] paramData = [iIndex + 1, iMax];
            _mainForm.WriteLogItem(LogFlag.SignDataDownload, paramData);

            (bool bData, _sourceData) = await _mainForm.NetFunc.ReadData(signRequestItem.IdOwner, signRequestItem.IdDocument, signProcInfo, _sourceData);
            if (bData)
            {
                _mainForm.IoFunc.WriteLogFile("ReadData", "1");
                _mainForm.WriteLogItemStatus(LogFlag.Success);

                _mainForm.WriteLogItem(LogFlag.SignSignature, paramData);
                // Runs synchronously. On AlreadySigned, _outputData becomes the source array
                // itself, not a copy.
                var pSign = ProcessDocumentSignature(ref _sourceData, ref _outputData, ref sCertificate, ref signProcInfo, ref signRequestItem.SignatureDate);

                switch (pSign)
                {
                    case ProcessSignature.Ok:
                    case ProcessSignature.AlreadySigned:
                        break;
                    case ProcessSignature.Error:
                    default:
                        _mainForm.IoFunc.WriteLogFile("Signature", "0");
                        _mainForm.WriteLogItemStatus(LogFlag.Error);
                        logger.Error("ProcessDocumentSignature returned Error.");
                        return RequestState.Error;
                }

                _mainForm.IoFunc.WriteLogFile("Signature", "1");
                _mainForm.WriteLogItemStatus(LogFlag.Success);

                if (pSign == ProcessSignature.AlreadySigned)
                    _mainForm.WriteLogItem(LogFlag.SignAlreadySigned, []);

                _mainForm.WriteLogItem(LogFlag.SignDataUpload, paramData);
                // The document id is passed twice and Guid.Empty is passed as the last argument;
                // the returned docId is what the tags are attached to.
                var (bResult2, docId) = await _mainForm.NetFunc.SaveData(signRequestItem.IdOwner, signRequestItem.IdDocument, signRequestItem.IdDocument, signProcInfo, _outputData, Guid.Empty);
                if (bResult2)
                {
                    _mainForm.IoFunc.WriteLogFile("SaveData", "1");
                    _mainForm.WriteLogItemStatus(LogFlag.Success);
                    _mainForm.WriteLogItem(pSign == ProcessSignature.AlreadySigned ? LogFlag.SignUpdateSuccess : LogFlag.SignSaveSuccess, paramData);
                    await _mainForm.NetFunc.AddTag(docId, signProcInfo.TagList, signProcInfo);
                    // Set only for requests processed before the first success in ProcessSign, so
                    // the profile is saved on the first successful upload only.
                    if (bSaveSignature)
                        await SaveSignatureSettings(sCertificate, signProcInfo, signRequestItem.IdOwner);
                }
                else
                {
                    _mainForm.IoFunc.WriteLogFile("SaveData", "0");
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                    logger.Error("SaveData returned false.");
                    return RequestState.Error;
                }
            }
            else
            {
                _mainForm.IoFunc.WriteLogFile("ReadData", "0");
                _mainForm.WriteLogItemStatus(LogFlag.Error);
                logger.Error("ReadData returned false.");
                return RequestState.Error;
            }
            return RequestState.Success;
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return RequestState.Error;
        }
    }

    /// <summary>
    /// Contract counterpart of ProcessDocumentItem. It signs every configured placement, uploads
    /// through SaveContractData with the master admin and master owner ids, and adds no tags. If
    /// IdMasterAdmin or IdMasterOwner has no value, .Value throws and the catch returns Error.
    /// </summary>
    internal async Task<RequestState> ProcessContractItem(X509Certificate2 sCertificate, SignProcessInfo signProcInfo, SignatureRequest signRequestItem, int iIndex, int iMax, bool bSaveSignature)
    {
        try
        {
            _mainForm.Dlg.SetInfoDlgText(iIndex + 1, iMax);
            _mainForm.IoFunc.WriteLogFile("Document", signRequestItem.IdDocument.ToString());
            object[] paramData = [iIndex + 1, iMax];
            _mainForm.WriteLogItem(LogFlag.SignDataDownload, paramData);

            (bool bData, _sourceData) = await _mainForm.NetFunc.ReadData(signRequestItem.IdOwner, signRequestItem.IdDocument, signProcInfo, _sourceData);
            if (bData)
            {
                _mainForm.IoFunc.WriteLogFile("ReadData", "1");
                _mainForm.WriteLogItemStatus(LogFlag.Success);

                _mainForm.WriteLogItem(LogFlag.SignSignature, paramData);
                // The async method cannot take ref parameters, so the signed bytes come back in
                // the tuple and are stored in _outputData here.
                var (pSign, outputData) = await ProcessContractSignature(_sourceData, _outputData, sCertificate, signProcInfo, signRequestItem.SignatureDate);
                _outputData = outputData;

                switch (pSign)
                {
                    case ProcessSignature.Ok:
                    case ProcessSignature.AlreadySigned:
                        break;
                    case ProcessSignature.Error:

                    default:
                        _mainForm.IoFunc.WriteLogFile("Signature", "0");
                        _mainForm.WriteLogItemStatus(LogFlag.Error);
                        logger.Error("ProcessContractSignature returned Error.");
                        return RequestState.Error;
                }

                _mainForm.IoFunc.WriteLogFile("Signature", "1");
                _mainForm.WriteLogItemStatus(LogFlag.Success);

                if (pSign == ProcessSignature.AlreadySigned)
                    _mainForm.WriteLogItem(LogFlag.SignAlreadySigned, []);

                _mainForm.WriteLogItem(LogFlag.SignDataUpload, paramData);
                // Stays Guid.Empty. The id returned by SaveContractData is not used further.
                Guid docId = Guid.Empty;
                (bool bResult2, Guid retDocId) = await _mainForm.NetFunc.SaveContractData(
                    signRequestItem.IdOwner, signProcInfo.IdMasterAdmin.Value, signRequestItem.IdRequest, signRequestItem.IdDocument, signProcInfo.IdMasterOwner.Value, signProcInfo, _outputData, docId);
                if (bResult2)
                {
                    _mainForm.IoFunc.WriteLogFile("SaveData", "1");
                    _mainForm.WriteLogItemStatus(LogFlag.Success);
                    _mainForm.WriteLogItem(pSign == ProcessSignature.AlreadySigned ? LogFlag.SignUpdateSuccess : LogFlag.SignSaveSuccess, paramData);
                    if (bSaveSignature)
                        await SaveSignatureSettings(sCertificate, signProcInfo, signRequestItem.IdOwner);
                }
                else
                {
                    _mainForm.IoFunc.WriteLogFile("SaveData", "0");
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                    logger.Error("SaveContractData returned false.");
                    return RequestState.Error;
                }
            }
            else
            {
                _mainForm.IoFunc.WriteLogFile("ReadData", "0");
                _mainForm.WriteLogItemStatus(LogFlag.Error);
                logger.Error("ReadData returned false.");
                return RequestState.Error;
            }
            return RequestState.Success;
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return RequestState.Error;
        }
    }

    /// <summary>
    /// Signs the whole document once, with a certifying signature on page 1, and writes the result
    /// to fileDataTarget. A PDF that already has signature fields is returned unchanged as
    /// AlreadySigned. Empty output, or any exception, gives Error.
    /// </summary>
    internal ProcessSignature ProcessDocumentSignature(ref byte[] fileDataSource, ref byte[] fileDataTarget, ref X509Certificate2 cCertificate, ref SignProcessInfo signProcInfo, ref DateTime signatureDate)
    {
        var processSignature = ProcessSignature.Error;

        Rectangle signRect = null;
        Image imgSignature = null;

        using var outStream = new MemoryStream();
        try
        {
            byte[] staticKey = fileDataSource;
            // The source bytes are opened with a random owner password. The reader's Close at the
            // end comes after BuildSignature has written the output.
            var pdfR = new PdfReader(staticKey, Guid.NewGuid().ToByteArray());
            // GetFileSignaturesCount returns -1 on failure, which fails this test, so a file that
            // cannot be inspected is signed instead of being skipped.
            if (GetFileSignaturesCount(ref pdfR) > 0)
            {
                fileDataTarget = fileDataSource;
                return fileDataTarget.Length == 0 ? ProcessSignature.Error : ProcessSignature.AlreadySigned;
            }

            // '\0' keeps the input's PDF version. No append flag is given, so the stamper writes a
            // full new file and not an incremental update.
            var outPutPdf = PdfStamper.CreateSignature(pdfR, outStream, '\0');
            var pdfSignApp = outPutPdf.SignatureAppearance;
            var renderingMode = PdfSignatureAppearance.RenderingMode.DESCRIPTION;

            var pageRect = GetPageSize(ref pdfR);
            outPutPdf.SetEncryption(null, Guid.NewGuid().ToByteArray(), 2580, 3);
            // The document is certified with no later changes allowed, so adding more signatures
            // afterwards would void this certification.
            pdfSignApp.CertificationLevel = PdfSignatureAppearance.CERTIFIED_NO_CHANGES_ALLOWED;


            // Only missing Info entries are filled in; values already in the document are left as
            // they are.
            var pdfInfo = pdfR.Info;
            if (!pdfInfo.ContainsKey("Title"))
                pdfInfo.Add("Title", "");
            if (!pdfInfo.ContainsKey("Author"))
                pdfInfo.Add("Author", "Torterex Propojka");
            if (!pdfInfo.ContainsKey("Subject"))
                pdfInfo.Add("Subject", "");
            if (!pdfInfo.ContainsKey("Keywords"))
                pdfInfo.Add("Keywords", "");
            if (!pdfInfo.ContainsKey("Creator"))
                pdfInfo.Add("Creator", "Torterex Propojka");
            outPutPdf.MoreInfo = pdfInfo;

            switch (signProcInfo.GetSignatureType())
            {
                case SignatureVisibilityType.None:
                    // A zero-size rectangle gives a signature field with no visible area.
                    signRect = new Rectangle(0, 0, 0, 0);
                    pdfSignApp.SetVisibleSignature(signRect, 1, "Torterex Propojka");
                    break;
                case SignatureVisibilityType.Both:
                {
                    // A strip 13 units tall, 15 above the page bottom, inset 50 from each side. On
                    // a 595 by 842 page with origin 0,0 this is (50,15)-(545,28), which is 495
                    // wide, so the text is anchored at x 247.5.
                    signRect = new Rectangle(pageRect.Left + 50, pageRect.Bottom + 15, pageRect.Right - 50, pageRect.Bottom + 15 + 13);

                    pdfSignApp.SetVisibleSignature(signRect, 1, "Torterex Propojka");

                    PdfTemplate n2 = outPutPdf.SignatureAppearance.GetLayer(2);
                    n2.BeginText();
                    BaseFont bf = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1250, BaseFont.NOT_EMBEDDED);
                    n2.SetFontAndSize(bf, 6);
                    n2.SetTextMatrix(0, 0);
                    // Unlike the Text case, the description is left-aligned from the centre of the
                    // strip, so it begins in the middle and runs to the right.
                    n2.ShowTextAligned(Element.ALIGN_LEFT, signProcInfo.Description, signRect.Width / 2, 4, 0);
                    n2.EndText();

                    // If the image cannot be loaded, the signature keeps only the text; the
                    // failure is just logged.
                    if (GetSignatureImage(signProcInfo.Image, ref imgSignature))
                    {
                        imgSignature.ScalePercent(35f);
                        imgSignature.SetAbsolutePosition(signRect.Width / 2 - imgSignature.Width * 0.5f, 1f);
                        n2.AddImage(imgSignature);
                    }
                    break;
                }
                case SignatureVisibilityType.Text:
                {
                    signRect = new Rectangle(pageRect.Left + 50, pageRect.Bottom + 15, pageRect.Right - 50, pageRect.Bottom + 15 + 13);

                    pdfSignApp.SetVisibleSignature(signRect, 1, "Torterex Propojka");

                    PdfTemplate n2 = outPutPdf.SignatureAppearance.GetLayer(2);
                    n2.BeginText();
                    BaseFont bf = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1250, BaseFont.NOT_EMBEDDED);
                    n2.SetFontAndSize(bf, 6);
                    n2.SetTextMatrix(0, 0);
                    n2.ShowTextAligned(Element.ALIGN_CENTER, signProcInfo.Description, signRect.Width / 2, 4, 0);
                    n2.EndText();
                    break;
                }
                case SignatureVisibilityType.Graphic:
                {
                    // Same strip as the text modes but inset 150 per side. The GRAPHIC mode set
                    // below draws only SignatureGraphic, which stays unset if the image fails to
                    // load.
                    signRect = new Rectangle(pageRect.Left + 150, pageRect.Bottom + 15, pageRect.Right - 150, pageRect.Bottom + 15 + 13);

                    pdfSignApp.SetVisibleSignature(signRect, 1, "Torterex Propojka");

                    renderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;
                    if (GetSignatureImage(signProcInfo.Image, ref imgSignature))
                    {
                        pdfSignApp.SignatureGraphic = imgSignature;
                    }
                    break;
                }
            }

            // A visibility value not listed above never calls SetVisibleSignature and keeps
            // DESCRIPTION mode.
            pdfSignApp.SignatureRenderingMode = renderingMode;

            // The sub-filter names SHA1 PKCS#7. BuildSignature matches it by hashing with SHA1 and
            // embedding that hash as the signed content.
            var dic2 = new PdfSignature(PdfName.ADOBE_PPKMS, PdfName.ADBE_PKCS7_SHA1);
            // The signing time comes from the request's SignatureDate, not from the local clock.
            dic2.Date = new PdfDate(signatureDate);
            dic2.Name = cCertificate.Subject;
            if (pdfSignApp.Reason != null)
                dic2.Reason = pdfSignApp.Reason;
            if (pdfSignApp.Location != null)
                dic2.Location = pdfSignApp.Location;
            pdfSignApp.CryptoDictionary = dic2;

            // The returned bool is not checked. Whether signing worked is judged only by the
            // length of the output taken from outStream below.
            BuildSignature(ref pdfSignApp, ref cCertificate);
            pdfR.Close();
            fileDataTarget = outStream.ToArray();
            processSignature = fileDataTarget.Length == 0 ? ProcessSignature.Error : ProcessSignature.Ok;
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            processSignature = ProcessSignature.Error;
        }
        return processSignature;
    }

    /// <summary>
    /// Adds one visible signature for each entry in SignaturesPlacement, each pass signing the
    /// previous pass's output. Returns the final bytes with Ok, or the passed fileDataTarget with
    /// Error on exception. With no placements, _latestSignedFile stays null, so the Length check
    /// throws and Error is returned.
    /// </summary>
    internal async Task<(ProcessSignature, byte[])> ProcessContractSignature(byte[] fileDataSource, byte[] fileDataTarget, X509Certificate2 cCertificate, SignProcessInfo signProcInfo, DateTime signatureDate)
    {
        try
        {
            // Cleared so the first pass starts from fileDataSource and not from the previous
            // document's output.
            _latestSignedFile = null;
            foreach (var signaturePlacement in signProcInfo.SignaturesPlacement)
            {
                var inputStream = new MemoryStream(fileDataSource);
                if (_latestSignedFile != null)
                    inputStream = new MemoryStream(_latestSignedFile);

                await using var mStream = new MemoryStream();
                var pdfReader = new PdfReader(inputStream);
                try
                {
                    // Append mode (last argument true) writes an incremental update, so the
                    // signatures from earlier passes stay valid.
                    using var pdfStamp = PdfStamper.CreateSignature(pdfReader, mStream, '\0', null, true);

                    var textLines = GetSignatureText(signaturePlacement, ref cCertificate);
                    InsertSignature(ref pdfReader, pdfStamp, textLines, signaturePlacement, ref cCertificate);

                    // BuildSignature has already closed the signature appearance, which completes
                    // the signed file in mStream, so the bytes are final here.
                    _latestSignedFile = mStream.ToArray();
                }
                finally
                {
                    pdfReader.Dispose();
                    await inputStream.DisposeAsync();
                }
            }

            var pSignature = _latestSignedFile.Length == 0 ? ProcessSignature.Error : ProcessSignature.Ok;

            return (pSignature, _latestSignedFile);
        }
        catch (Exception e)
        {
            logger.Fatal(e);
        }
        return (ProcessSignature.Error, fileDataTarget);
    }

    /// <summary>
    /// Loads the image from a path or URL through iTextSharp. Returns false, with the exception
    /// logged, when the path is invalid or the file is unreadable.
    /// </summary>
    private bool GetSignatureImage(string imgPath, ref Image sImg)
    {
        try
        {
            sImg = Image.GetInstance(imgPath);
            return sImg != null;
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return false;
        }
    }

    /// <summary>
    /// Only page 1 is measured, and the document signature is placed on that page. Returns null if
    /// the reader fails.
    /// </summary>
    internal Rectangle GetPageSize(ref PdfReader pdfR)
    {
        try
        {
            return pdfR.GetPageSize(1);
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return null;
        }
    }

    /// <summary>
    /// Two-phase signing. PreClose reserves room for /Contents, then the byte ranges outside it are
    /// hashed in 16 KB chunks, signed, and written into the reserved room by Close. Returns false
    /// if SignMsg fails or anything throws.
    /// </summary>
    private bool BuildSignature(ref PdfSignatureAppearance pdfSa, ref X509Certificate2 cCertificate)
    {
        try
        {
            var n = 0;
            var array = new byte[16384];
            var dictionary = new Dictionary<PdfName, int>();
            // 16386 is 8192 bytes written as hex (16384 characters) plus the two angle brackets of
            // the hex string. This must match the 8192-byte buffer below, or Close will not fit
            // the space PreClose reserved.
            dictionary[PdfName.CONTENTS] = 16386;
            pdfSa.PreClose(dictionary);
            var hashAlgorithm = SHA1.Create();
            var rangeStream = pdfSa.GetRangeStream();
            while ((n = rangeStream.Read(array, 0, 16384)) > 0)
                hashAlgorithm.TransformBlock(array, 0, n, array, 0);
            // A zero-length final block completes the SHA1 computation, so Hash holds the digest
            // of the whole range stream.
            hashAlgorithm.TransformFinalBlock(array, 0, 0);

            // Not detached: the digest itself is wrapped as the CMS content.
            byte[] array2 = SignMsg(hashAlgorithm.Hash, ref cCertificate, false);
            // The CMS blob is copied into a zero-padded buffer of the reserved size. A blob larger
            // than 8192 bytes makes Array.Copy throw, and the catch returns false.
            byte[] array3 = new byte[8192];
            if (array2 == null)
            {
                logger.Error("SignMsg returned null.");
                return false;
            }
            Array.Copy(array2, 0, array3, 0, array2.Length);
            var pdfDictionary = new PdfDictionary();
            pdfDictionary.Put(PdfName.CONTENTS, new PdfString(array3).SetHexWriting(true));
            pdfSa.Close(pdfDictionary);
            return true;
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return false;
        }
    }

    /// <summary>
    /// Builds a CMS SignedData over hMsg with the certificate's private key, including the chain
    /// except the root. Returns the DER encoding, or null on any failure such as a missing private
    /// key.
    /// </summary>
    internal byte[] SignMsg(byte[] hMsg, ref X509Certificate2 cCertificate, bool bDetached)
    {
        try
        {
            SignedCms signedCms = new SignedCms(new ContentInfo(hMsg), bDetached);
            CmsSigner signer = new CmsSigner(cCertificate);
            signer.IncludeOption = X509IncludeOption.ExcludeRoot;
            // silent is false, so the platform may show a prompt, such as a PIN dialog, to reach
            // the key.
            signedCms.ComputeSignature(signer, false);
            return signedCms.Encode();
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return null;
        }
    }

    /// <summary>
    /// Counts the existing signature fields; -1 signals a read failure, not an empty document.
    /// </summary>
    internal int GetFileSignaturesCount(ref PdfReader pdfReader)
    {
        try
        {
            return pdfReader.AcroFields.GetSignatureNames().Count;
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return -1;
        }
    }

    /// <summary>
    /// Stores the certificate as the user's signing profile, referenced by thumbprint in the
    /// current-user store with validity taken from NotAfter. A status other than Sign or Contract
    /// returns false before any network call.
    /// </summary>
    internal async Task<bool> SaveSignatureSettings(X509Certificate2 cCertificate, SignProcessInfo signProcInfo, Guid idOwner)
    {
        try
        {
            SignatureSettings sigSettings = new SignatureSettings();
            sigSettings.IdUser = idOwner;
            sigSettings.CodeType = "SIGN_STORE";
            // When no certificate name is available, a localized fallback is used, taken from
            // resources or from the XML language file depending on LocalRes.
            if (!_mainForm.CertFunc.GetCertificateName(ref cCertificate, ref sigSettings.ProfileName))
                sigSettings.ProfileName = MainForm.param.LocalRes ? Resources.DIGITAL_SIGNATURE : _mainForm.ExFunc.GetXmlLocalizedString(_mainForm.GetLanguageFile(), "DIGITAL_SIGNATURE", MainForm.param.AppLng);
            sigSettings.ParamLocation = "CURRENT_USER";
            sigSettings.ParamThumbprint = cCertificate.Thumbprint;
            sigSettings.ValidUntil = cCertificate.NotAfter;
            sigSettings.Position = 1;

            switch (signProcInfo.Status)
            {
                case SignProfileType.Sign:
                    sigSettings.SignType = "MEDICAL_REPORT";
                    break;
                case SignProfileType.Contract:
                    sigSettings.SignType = "CONTRACT";
                    break;
                default:
                    logger.Error("Unknown sign profile type in SaveSignatureSettings.");
                    return false;
            }

            return await _mainForm.NetFunc.SaveSignatureSettings(signProcInfo, sigSettings);
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return false;
        }
    }

    /// <summary>
    /// The placement's own text wins; otherwise a default text built from the certificate is used.
    /// Splitting on Environment.NewLine and dropping empty entries removes the trailing blank line
    /// that AppendLine leaves, so the default text gives three lines.
    /// </summary>
    private string[] GetSignatureText(SignaturePlacement signaturePlacement, ref X509Certificate2 cCertificate)
    {
        string text = (!string.IsNullOrEmpty(signaturePlacement.SignatureText)) ? signaturePlacement.SignatureText : GetSignatureText(ref cCertificate);
        return text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Three lines: a fixed caption, the certificate's simple name and the current local time with
    /// its UTC offset.
    /// </summary>
    private static string GetSignatureText(ref X509Certificate2 certificate)
    {
        var sb = new StringBuilder();
        sb.AppendLine("Digitálně podepsal(a)");
        sb.AppendLine(certificate.GetNameInfo(X509NameType.SimpleName, false));
        sb.AppendLine($"{DateTime.Now:dd.MM.yyyy HH:mm:ss zzz}");
        return sb.ToString();
    }

    /// <summary>
    /// Builds and signs one visible text-only signature. The box size comes from the text, and its
    /// position from the placement. The signing date is the current time, not the request's
    /// SignatureDate.
    /// </summary>
    private void InsertSignature(ref PdfReader pdfReader, PdfStamper pdfStamp, string[] textLines, SignaturePlacement signaturePlacement, ref X509Certificate2 certificate)
    {
        var pdfSignApp = pdfStamp.SignatureAppearance;
        var bf = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1250, BaseFont.NOT_EMBEDDED);
        // The widest line at 6 points plus 10 units of padding. Empty textLines makes Max throw.
        var width = textLines.Select(t => bf.GetWidthPoint(t, 6)).Max() + 10;
        const float lineHeight = 6.6f;
        // For three lines, 6.6 × 3 + 10 = 29.8 units.
        var height = (lineHeight * textLines.Length) + 10;
        var signatureRect = GetSignaturePlacementOnPage(new PointF(width, height), signaturePlacement);

        // The field name is generated so that it does not clash with signatures already in the
        // file, which matters when one document gets several placements.
        pdfSignApp.SetVisibleSignature(signatureRect, signaturePlacement.PageNumber, GetSignatureFieldName(ref pdfReader));

        // podpis textem
        var n2 = pdfStamp.SignatureAppearance.GetLayer(2);
        InsertTextIntoSignatureTemplate(textLines, signatureRect, n2, ref bf);

        // pouze text
        pdfSignApp.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.DESCRIPTION;

        // Same crypto dictionary and two-phase BuildSignature as the document path.
        var dic2 = new PdfSignature(PdfName.ADOBE_PPKMS, PdfName.ADBE_PKCS7_SHA1);
        dic2.Date = new PdfDate(DateTime.Now);
        dic2.Name = certificate.Subject;
        if (pdfSignApp.Reason != null)
            dic2.Reason = pdfSignApp.Reason;
        if (pdfSignApp.Location != null)
            dic2.Location = pdfSignApp.Location;
        pdfSignApp.CryptoDictionary = dic2;
        BuildSignature(ref pdfSignApp, ref certificate);
    }

    /// <summary>
    /// Turns the placement into a page rectangle in PDF units. Position is measured from the top,
    /// so Y is flipped. The alignment decides which point of the box sits at Position, and the box
    /// is then pushed back inside the page.
    /// </summary>
    private static Rectangle GetSignaturePlacementOnPage(PointF signatureRectangleSize, SignaturePlacement signaturePlacement)
    {
        var position = signaturePlacement.Position;
        position.Y = signaturePlacement.PageSize.Height - signaturePlacement.Position.Y; // PDF position is from bottom

        float upperLeftX, upperLeftY;
        // upperLeftY is the box's top edge. For Bottom alignments it is one box height above the
        // anchor, so the anchor ends up on the bottom edge.
        switch (signaturePlacement.Alignment)
        {
            case ContentAlignment.TopLeft:
                upperLeftX = position.X;
                upperLeftY = position.Y;
                break;
            case ContentAlignment.TopCenter:
                upperLeftX = position.X - (signatureRectangleSize.X / 2);
                upperLeftY = position.Y;
                break;
            case ContentAlignment.TopRight:
                upperLeftX = position.X - signatureRectangleSize.X;
                upperLeftY = position.Y;
                break;
            case ContentAlignment.MiddleLeft:
                upperLeftX = position.X;
                upperLeftY = position.Y + (signatureRectangleSize.Y / 2);
                break;
            case ContentAlignment.MiddleCenter:
                upperLeftX = position.X - (signatureRectangleSize.X / 2);
                upperLeftY = position.Y + (signatureRectangleSize.Y / 2);
                break;
            case ContentAlignment.MiddleRight:
                upperLeftX = position.X - signatureRectangleSize.X;
                upperLeftY = position.Y + (signatureRectangleSize.Y / 2);
                break;
            case ContentAlignment.BottomLeft:
                upperLeftX = position.X;
                upperLeftY = position.Y + signatureRectangleSize.Y;
                break;
            case ContentAlignment.BottomCenter:
                upperLeftX = position.X - (signatureRectangleSize.X / 2);
                upperLeftY = position.Y + signatureRectangleSize.Y;
                break;
            case ContentAlignment.BottomRight:
                upperLeftX = position.X - signatureRectangleSize.X;
                upperLeftY = position.Y + signatureRectangleSize.Y;
                break;
            default:
                upperLeftX = position.X;
                upperLeftY = position.Y;
                break;
        }
        // Changes the top edge into the bottom edge. Example: page height 842, Position (100,100),
        // size 80×30, BottomLeft: Y flips to 742, the top becomes 772 and the bottom 742, so the
        // box spans (100,742)-(180,772).
        upperLeftY -= signatureRectangleSize.Y;
        // Right and top overflow are clamped first and negatives second, so a box larger than the
        // page ends up at 0.
        if (upperLeftX + signatureRectangleSize.X > signaturePlacement.PageSize.Width)
            upperLeftX = signaturePlacement.PageSize.Width - signatureRectangleSize.X;
        if (upperLeftX < 0)
            upperLeftX = 0;
        if (upperLeftY + signatureRectangleSize.Y > signaturePlacement.PageSize.Height)
            upperLeftY = signaturePlacement.PageSize.Height - signatureRectangleSize.Y;
        if (upperLeftY < 0)
            upperLeftY = 0;

        var signatureRectangle = new Rectangle(upperLeftX, upperLeftY, upperLeftX + signatureRectangleSize.X, upperLeftY + signatureRectangleSize.Y);
        return signatureRectangle;
    }

    /// <summary>
    /// Tries Signature_c_1, Signature_c_2 and so on, using the shared counter, until it finds a
    /// name not already in the document.
    /// </summary>
    private string GetSignatureFieldName(ref PdfReader pdfReader)
    {
        var existingNames = pdfReader.AcroFields.GetSignatureNames();
        string tempName;
        do
        {
            tempName = $"Signature_c_{_signatureCounter++}";
        } while (existingNames.Contains(tempName));
        return tempName;
    }

    /// <summary>
    /// Writes the lines centred, top to bottom. The first baseline sits 5 units of padding plus the
    /// 6-point font size below the top, and each next line is 6.6 lower. For a height of 29.8 the
    /// baselines are 18.8, 12.2 and 5.6.
    /// </summary>
    private void InsertTextIntoSignatureTemplate(string[] textLines, Rectangle sigRect, PdfTemplate pdfTemplate, ref BaseFont bf)
    {
        pdfTemplate.BeginText();
        pdfTemplate.SetFontAndSize(bf, 6);
        pdfTemplate.SetTextMatrix(0, 0);

        var yPos = sigRect.Height - 5f - 6;
        foreach (var t in textLines)
        {
            pdfTemplate.ShowTextAligned(Element.ALIGN_CENTER, t, sigRect.Width / 2, yPos, 0);
            yPos -= 6.6f;
        }

        pdfTemplate.EndText();
    }

    private static readonly Logger logger = LogManager.GetCurrentClassLogger();

    private delegate void SetProgressBarCallback(bool bUpdate);
}

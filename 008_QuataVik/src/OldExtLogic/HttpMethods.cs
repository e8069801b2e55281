/*
 * Defines plain data shapes for requests and responses: batch and request lookups, PDF and
 * document info, request-state changes, file tags, document uploads, signature settings,
 * prescription, Epoukaz and CSSZePodani data, payment-terminal and POS updates, and nested command
 * lists with match rules. The types hold only fields or auto-properties, plus constructors that
 * copy their arguments in, with no checks on the values. UploadSignedDocumentRequest extends
 * UploadRequest. CommandHolder nests itself through its success and fail lists, and each
 * CommandRule can carry byte or string options.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Net.Http.Headers;
using Flurl.Http;
using Flurl.Http.Configuration;
using System.Net.Http.Json;

namespace QuataVik.OldExtLogic
{
    /// <summary>
    /// Wraps a single batch id; the parameterless constructor leaves IdBatch as Guid.Empty.
    /// </summary>
    public class GetRequestsRequest
    {
        public Guid IdBatch;

        public GetRequestsRequest() { }

        public GetRequestsRequest(Guid idBatch)
        {
            IdBatch = idBatch;
        }
    }

    /// <summary>
    /// Has the same owner and document id pair as DocInfoRequest; the two classes differ only in
    /// name.
    /// </summary>
    public class PdfBytesRequest
    {
        public Guid IdOwner;
        public Guid IdDocument;

        public PdfBytesRequest() { }

        public PdfBytesRequest(Guid idOwner, Guid idDocument)
        {
            IdOwner = idOwner;
            IdDocument = idDocument;
        }
    }

    public class DocInfoRequest
    {
        public Guid IdOwner;
        public Guid IdDocument;

        public DocInfoRequest() { }

        public DocInfoRequest(Guid idOwner, Guid idDocument)
        {
            IdOwner = idOwner;
            IdDocument = idDocument;
        }
    }

    public class SetRequestStateRequest
    {
        public Guid IdRequest;
        public Guid? IdConnection;
        public string State;

        public SetRequestStateRequest() { }

        /// <summary>
        /// idConnection defaults to null, so callers can omit it and IdConnection stays unset,
        /// while IdRequest and State are always assigned.
        /// </summary>
        public SetRequestStateRequest(Guid idRequest, string state, Guid? idConnection = null)
        {
            IdRequest = idRequest;
            IdConnection = idConnection;
            State = state;
        }
    }

    public class PutFileSystemTagRequest
    {
        public Guid IdFile;
        public string TagCode;

        public PutFileSystemTagRequest() { }

        public PutFileSystemTagRequest(Guid idFile, string tagCode)
        {
            IdFile = idFile;
            TagCode = tagCode;
        }
    }

    /// <summary>
    /// Adds request, company and connection ids and a state to the inherited upload fields.
    /// </summary>
    public class UploadSignedDocumentRequest : UploadRequest
    {
        public Guid? IdFileOld;
        public Guid? IdCompany;
        public Guid IdRequest;
        public Guid? IdConnection { get; set; }
        public string State;

        public UploadSignedDocumentRequest() { }

        /// <summary>
        /// No base constructor is called with arguments, so the parameterless UploadRequest
        /// constructor runs first and every inherited field is then assigned here.
        /// </summary>
        public UploadSignedDocumentRequest(Guid idOwner, Guid? idCompany, Guid idRequest, Guid? idConnection, string state, Guid? idFile, Guid idMaster, string dataType,
            string filename, string mimeType, byte[] content, bool lockReport)
        {
            IdOwner = idOwner;
            IdCompany = idCompany;
            IdRequest = idRequest;
            IdConnection = idConnection;
            State = state;

            // The idFile argument is stored as IdFileOld; neither this class nor UploadRequest has
            // an IdFile member.
            IdFileOld = idFile;
            IdMaster = idMaster;
            DataType = dataType;
            Filename = filename;
            MimeType = mimeType;
            Content = content;
            LockReport = lockReport;
        }
    }

    public class UploadRequest
    {
        public Guid IdOwner;
        public Guid IdMaster;
        public string DataType;
        public string Filename;
        public string MimeType;
        /// <summary>
        /// Keeps the array reference passed in, so later changes to the caller's array show through
        /// here.
        /// </summary>
        public byte[] Content;
        public bool LockReport;

        public UploadRequest() { }

        public UploadRequest(Guid idOwner, Guid idMaster, string dataType, string filename, string mimeType, byte[] content, bool lockReport)
        {
            IdOwner = idOwner;
            IdMaster = idMaster;
            DataType = dataType;
            Filename = filename;
            MimeType = mimeType;
            Content = content;
            LockReport = lockReport;
        }
    }

    public class DocumentInfo
    {
        public DateTime DateCreated;
        public string DataType;
    }

    /// <summary>
    /// All ids here are non-nullable Guids, whereas UploadSignedDocumentRequest makes IdCompany
    /// nullable.
    /// </summary>
    public class SignatureRequest
    {
        public Guid IdRequest;
        public Guid IdOwner;
        public Guid IdCompany;
        public Guid IdBatch;
        public DateTime Expiration;
        public DateTime SignatureDate;
        public Guid IdDocument;
    }

    /// <summary>
    /// Has the same members as SignatureSettingsDto, but as public fields where the DTO uses
    /// auto-properties.
    /// </summary>
    public class SignatureSettings
    {
        public Guid IdUser;
        public string CodeType;
        public string ProfileName;
        public string ParamLocation;
        public string ParamThumbprint;
        public string ParamImage;
        public string ParamDescription;
        /// <summary>
        /// ValidUntil is nullable, so a missing value stays null instead of DateTime.MinValue.
        /// </summary>
        public DateTime? ValidUntil;
        public int Position;
        public string SignType;
    }

    public class SignatureSettingsDto
    {
        public Guid IdUser { get; set; }
        public string CodeType { get; set; }
        public string ProfileName { get; set; }
        public string ParamLocation { get; set; }
        public string ParamThumbprint { get; set; }
        public string ParamImage { get; set; }
        public string ParamDescription { get; set; }
        public DateTime? ValidUntil { get; set; }
        public int Position { get; set; }
        public string SignType { get; set; }
    }

    public class PrescriptionReadDataRequest
    {
        public Guid IdPrescriptionRequest;

        public PrescriptionReadDataRequest() { }

        public PrescriptionReadDataRequest(Guid idPrescriptionRequest)
        {
            IdPrescriptionRequest = idPrescriptionRequest;
        }
    }

    /// <summary>
    /// Prescription and Epoukaz read responses share this same field layout.
    /// </summary>
    public class PrescriptionReadDataResponse
    {
        public Guid IdRequest;
        public Guid IdOwner;
        public Guid IdMedicalPrescription;
        public DateTime Created;
        public string SourceXml;
    }
    public class EpoukazReadDataRequest
    {
        public Guid IdEpoukazRequest;

        public EpoukazReadDataRequest() { }

        public EpoukazReadDataRequest(Guid idEpoukazRequest)
        {
            IdEpoukazRequest = idEpoukazRequest;
        }
    }
    public class EpoukazReadDataResponse
    {
        public Guid IdRequest;
        public Guid IdOwner;
        public Guid IdMedicalPrescription;
        public DateTime Created;
        public string SourceXml;
    }

    /// <summary>
    /// The prescription and Epoukaz update requests share the same three members.
    /// </summary>
    public class UpdatePrescriptionRequest
    {
        public Guid IdRequest;
        public string OutputXml;
        public string StatusCode;
    }

    public class UpdateEpoukazRequest
    {
        public Guid IdRequest;
        public string OutputXml;
        public string StatusCode;
    }

    public class UpdatePaymentTerminalRequest
    {
        /// <summary>
        /// Accepted is a nullable bool, so it has three states: true, false and unset.
        /// </summary>
        public bool? Accepted;
        public string TerminalType;
        public string StatusCode;
        public string ResponseCode;
        public string ResponseMessage;
        public string TransactionId;
        public Guid IdRequest;
        public Guid? IdConnection;
        public Guid? IdPayment;
        public byte[] RequestData;
        public byte[] ResponseData;
        /// <summary>
        /// A list of pairs rather than a dictionary, so keys may repeat and insertion order is
        /// kept.
        /// </summary>
        public List<KeyValuePair<string, string>> MsgData;
    }

    public class UpdatePaymentTerminalResponse
    {
        public bool? Status;
        public bool? Timeout;
    }

    /// <summary>
    /// Mirrors UpdatePaymentTerminalRequest, except that IdConnection is a string instead of a
    /// Guid? and a Warning text is added.
    /// </summary>
    public class UpdatePosRequest
    {
        public bool? Accepted;
        public string TerminalType;
        public string StatusCode;
        public string ResponseCode;
        public string ResponseMessage;
        public string TransactionId;
        public Guid IdRequest;
        public string IdConnection;
        public Guid? IdPayment;
        public byte[] RequestData;
        public byte[] ResponseData;
        public string Warning;
        public List<KeyValuePair<string, string>> MsgData;
    }

    public class UpdatePosResponse
    {
        /// <summary>
        /// Status and Timeout are nullable, as in UpdatePaymentTerminalResponse.
        /// </summary>
        public bool? Status;
        public bool? Timeout;
    }

    /// <summary>
    /// The three CSSZePodani types use lower-case member names, unlike the rest of the file.
    /// </summary>
    public class CSSZePodaniReadDataRequest
    {
        public Guid idCSSZePodaniRequest;

        public CSSZePodaniReadDataRequest() { }

        public CSSZePodaniReadDataRequest(Guid idCSSZePodaniRequest)
        {
            this.idCSSZePodaniRequest = idCSSZePodaniRequest;
        }
    }

    public class CSSZePodaniReadDataResponse
    {
        public Guid idRequest;
        public Guid idOwner;
        public DateTime created;
        public string nempriBase64;
    }

    public class UpdateCSSZePodaniRequest
    {
        public Guid idRequest;
        public string signatureBase64;
        public string statusCode;
    }

    /// <summary>
    /// IdInvoice is optional, and IdConnection is a string here, as in UpdatePosRequest.
    /// </summary>
    public class GetRequestDataRequest
    {
        public Guid IdRequest;
        public Guid? IdInvoice;
        public string IdConnection;
    }

    public class GetRequestDataResponse
    {
        public Guid IdRequest;
        public Guid? IdInvoice;
        public List<CommandHolder> Commands;
    }

    /// <summary>
    /// Forms a tree: SuccessCommands and FailCommands hold further CommandHolder items, so branches
    /// can nest to any depth.
    /// </summary>
    public class CommandHolder
    {
        public bool IsSpecial { get; set; }
        public bool IsCondition { get; set; }

        public string Command { get; set; }

        public bool CheckOk { get; set; }
        public bool PlaceInResponse { get; set; }
        public string PlaceAs { get; set; }
        public bool CheckComplex { get; set; }
        public bool ShouldLog { get; set; }
        public bool IsLast { get; set; }
        /// <summary>
        /// Timeout is an int with no unit fixed by this class; zero is its default.
        /// </summary>
        public int Timeout { get; set; }
        public bool HasTemplate { get; set; }
        /// <summary>
        /// The Has flags and the lists they name are set separately, and nothing in this class
        /// keeps them in step; the lists stay null until assigned.
        /// </summary>
        public bool HasSuccessCommands { get; set; }
        public bool HasFailCommands { get; set; }
        /// <summary>
        /// Each CommandRule in ComplexRules carries its own error code, message and optional byte
        /// or string options.
        /// </summary>
        public List<CommandRule> ComplexRules { get; set; }
        public List<CommandHolder> SuccessCommands { get; set; }
        public List<CommandHolder> FailCommands { get; set; }
    }

    /// <summary>
    /// IsWarning and IsWhitelist start false explicitly, and the option objects are null until
    /// assigned, so a rule may carry byte options, string options, both or neither.
    /// </summary>
    public class CommandRule
    {
        public bool IsWarning { get; set; } = false;
        public bool IsWhitelist { get; set; } = false;
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public CommandRuleType Type { get; set; }
        public CommandRuleReportType ReportType { get; set; }
        public CommandRuleIndexReportType IndexReportType { get; set; }
        public CommandRuleByteOptions ByteOptions { get; set; }
        public CommandRuleStringOptions StringOptions { get; set; }
    }

    /// <summary>
    /// Offers both a single Byte and a ByteList together with an int Index; ByteList is null unless
    /// assigned.
    /// </summary>
    public class CommandRuleByteOptions
    {
        public int Index { get; set; }
        public byte Byte { get; set; }
        public List<byte> ByteList { get; set; }
    }

    /// <summary>
    /// Separator is a char and is '\0' when not set; StringList is null until assigned.
    /// </summary>
    public class CommandRuleStringOptions
    {
        public int Index { get; set; }
        public char Separator { get; set; }
        public string String { get; set; }
        public List<string> StringList { get; set; }
    }

    /// <summary>
    /// Quantity, Price, Vat and TotalPrice are decimals; this class does not compute TotalPrice
    /// from the others.
    /// </summary>
    public class PosInvoiceItem
    {
        public string Text;
        public decimal Quantity;
        public decimal Price;
        public decimal Vat;
        public decimal TotalPrice;
    }

    public class PosInvoiceVatGroup
    {
        public decimal Vat;
        public decimal Price;
    }
}

using System;
using System.Collections.Generic;
namespace QuataVik.Legacy;

public class Authorization
{
	public string AccessToken;

	public string TokenType;

	public string ExpiresIn;
}

public class JsonWebToken
{
	public string BearerToken { get; set; } = string.Empty;

	public string RefreshToken { get; set; } = string.Empty;

	public DateTime? RefreshExpiration { get; set; }

	public DateTime BearerExpiration { get; set; }

	public bool? Active { get; set; }
}

public class ApiReturnValue<T>
{
	public bool Success { get; set; }

	public string? Message { get; set; }

	public T? Data { get; set; }
}

public class GetRequestsRequest
{
	public Guid IdBatch;

	public GetRequestsRequest()
	{
	}

	public GetRequestsRequest(Guid idBatch)
	{
		IdBatch = idBatch;
	}
}

public class PdfBytesRequest
{
	public Guid IdOwner;

	public Guid IdDocument;

	public PdfBytesRequest()
	{
	}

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

	public DocInfoRequest()
	{
	}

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

	public string State = string.Empty;

	public SetRequestStateRequest()
	{
	}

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

	public string TagCode = string.Empty;

	public PutFileSystemTagRequest()
	{
	}

	public PutFileSystemTagRequest(Guid idFile, string tagCode)
	{
		IdFile = idFile;
		TagCode = tagCode;
	}
}

/// <summary>
/// The idFile argument is stored as IdFileOld; the IdOwner, IdMaster and upload fields come from
/// the UploadRequest base.
/// </summary>
public class UploadSignedDocumentRequest : UploadRequest
{
	public Guid? IdFileOld;

	public Guid? IdCompany;

	public Guid IdRequest;

	public Guid? IdConnection { get; set; }

	public string State = string.Empty;

	public UploadSignedDocumentRequest()
	{
	}

	/// <summary>
	/// Argument order differs from the field order; swapping the Guid or nullable Guid arguments
	/// still compiles.
	/// </summary>
	public UploadSignedDocumentRequest(Guid idOwner, Guid? idCompany, Guid idRequest, Guid? idConnection, string state, Guid? idFile, Guid idMaster, string dataType, string filename, string mimeType, byte[] content, bool lockReport)
	{
		this.IdOwner = idOwner;
		this.IdCompany = idCompany;
		this.IdRequest = idRequest;
		this.IdConnection = idConnection;
		State = state;
		IdFileOld = idFile;
		IdMaster = idMaster;
		DataType = dataType;
		Filename = filename;
		MimeType = mimeType;
		Content = content;
		LockReport = lockReport;
	}
}

/// <summary>
/// DataType and Content have no default and stay null after the parameterless constructor.
/// </summary>
public class UploadRequest
{
	public Guid IdOwner;

	public Guid IdMaster;

	public string DataType;

	public string Filename = string.Empty;

	public string MimeType = string.Empty;

	public byte[] Content;

	public bool LockReport;

	public UploadRequest()
	{
	}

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

public class SignatureSettings
{
	public Guid IdUser;

	public DateTime? ValidUntil;

	public int Position;

	public string CodeType = string.Empty;

	public string ProfileName = string.Empty;

	public string ParamLocation = string.Empty;

	public string ParamThumbprint = string.Empty;

	public string ParamImage = string.Empty;

	public string ParamDescription = string.Empty;

	public string SignType = string.Empty;
}

public class SignatureSettingsDto
{
	public Guid IdUser { get; set; }

	public DateTime? ValidUntil { get; set; }

	public int Position { get; set; }

	public string CodeType { get; set; } = string.Empty;

	public string ProfileName { get; set; } = string.Empty;

	public string ParamLocation { get; set; } = string.Empty;

	public string ParamThumbprint { get; set; } = string.Empty;

	public string ParamImage { get; set; } = string.Empty;

	public string ParamDescription { get; set; } = string.Empty;

	public string SignType { get; set; } = string.Empty;

	public SignatureSettingsDto()
	{
	}

	/// <summary>
	/// Copies every field of SignatureSettings into properties one to one.
	/// </summary>
	public SignatureSettingsDto(SignatureSettings signatureSettings)
	{
		this.CodeType = signatureSettings.CodeType;
		this.IdUser = signatureSettings.IdUser;
		this.ParamLocation = signatureSettings.ParamLocation;
		this.ParamThumbprint = signatureSettings.ParamThumbprint;
		this.Position = signatureSettings.Position;
		this.ProfileName = signatureSettings.ProfileName;
		this.ValidUntil = signatureSettings.ValidUntil;
		this.ParamDescription = signatureSettings.ParamDescription;
		this.ParamImage = signatureSettings.ParamImage;
		this.SignType = signatureSettings.SignType;
	}
}

public class PrescriptionReadDataRequest
{
	public Guid IdPrescriptionRequest;

	public PrescriptionReadDataRequest()
	{
	}

	public PrescriptionReadDataRequest(Guid idPrescriptionRequest)
	{
		IdPrescriptionRequest = idPrescriptionRequest;
	}
}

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

	public EpoukazReadDataRequest()
	{
	}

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

public class UpdatePrescriptionRequest
{
	public Guid IdRequest;

	public string StatusCode = string.Empty;

	public string OutputXml;
}

public class UpdateEpoukazRequest
{
	public Guid IdRequest;

	public string StatusCode = string.Empty;

	public string OutputXml;
}

/// <summary>
/// RequestData and ResponseData have no default and stay null unless assigned.
/// </summary>
public class UpdatePaymentTerminalRequest
{
	public bool? Accepted;

	public string StatusCode = string.Empty;

	public string TerminalType;

	public string ResponseCode = string.Empty;

	public string ResponseMessage = string.Empty;

	public Guid IdRequest;

	public Guid? IdConnection;

	public Guid? IdPayment;

	public string TransactionId = string.Empty;

	public byte[] RequestData;

	public byte[] ResponseData;

	public List<KeyValuePair<string, string>> MsgData = new List<KeyValuePair<string, string>>();
}

public class UpdatePaymentTerminalResponse
{
	public bool? Status;

	public bool? Timeout;
}

/// <summary>
/// IdConnection is a string here, unlike the Guid? in UpdatePaymentTerminalRequest.
/// </summary>
public class UpdatePosRequest
{
	public bool? Accepted;

	public string StatusCode = string.Empty;

	public string ResponseCode = string.Empty;

	public string ResponseMessage = string.Empty;

	public string TransactionId = string.Empty;

	public string TerminalType;

	public Guid IdRequest;

	public Guid? IdPayment;

	public byte[] RequestData;

	public byte[] ResponseData;

	public string Warning;

	public string IdConnection = string.Empty;

	public List<KeyValuePair<string, string>> MsgData = new List<KeyValuePair<string, string>>();
}

public class UpdatePosResponse
{
	public bool? Status;

	public bool? Timeout;
}

/// <summary>
/// Field names here start lowercase, unlike the other request types.
/// </summary>
public class CSSZePodaniReadDataRequest
{
	public Guid idCSSZePodaniRequest;

	public CSSZePodaniReadDataRequest()
	{
	}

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

	/// <summary>
	/// Holds the content as a Base64 string, defaulting to empty.
	/// </summary>
	public string nempriBase64 = string.Empty;
}

public class UpdateCSSZePodaniRequest
{
	public Guid idRequest;

	public string statusCode = string.Empty;

	public string signatureBase64 = string.Empty;
}

public class GetRequestDataRequest
{
	public Guid IdRequest;

	public Guid? IdInvoice;

	public string IdConnection = string.Empty;
}

public class GetRequestDataResponse
{
	public Guid IdRequest;

	public Guid? IdInvoice;

	public List<CommandHolder> Commands = new List<CommandHolder>();
}

/// <summary>
/// A command tree: SuccessCommands and FailCommands nest further holders of the same type.
/// </summary>
public class CommandHolder
{
	public string Command { get; set; } = string.Empty;

	public bool IsSpecial { get; set; }

	public bool IsCondition { get; set; }

	public bool CheckOk { get; set; }

	public string PlaceAs { get; set; } = string.Empty;

	public bool PlaceInResponse { get; set; }

	public bool CheckComplex { get; set; }

	public bool ShouldLog { get; set; }

	public bool IsLast { get; set; }

	/// <summary>
	/// Timeout is an int with no stated unit; zero is the default.
	/// </summary>
	public int Timeout { get; set; }

	public bool HasTemplate { get; set; }

	public bool HasSuccessCommands { get; set; }

	public bool HasFailCommands { get; set; }

	public List<CommandRule> ComplexRules { get; set; } = new List<CommandRule>();

	public List<CommandHolder> SuccessCommands { get; set; } = new List<CommandHolder>();

	public List<CommandHolder> FailCommands { get; set; } = new List<CommandHolder>();
}

/// <summary>
/// A rule checked against a command response; ByteOptions and StringOptions are both always
/// allocated, whichever Type is set.
/// </summary>
public class CommandRule
{
	public bool IsWarning { get; set; }

	public bool IsWhitelist { get; set; }

	public CommandRuleType Type { get; set; }

	public CommandRuleReportType ReportType { get; set; }

	public CommandRuleIndexReportType IndexReportType { get; set; }

	public string ErrorCode { get; set; } = string.Empty;

	public string ErrorMessage { get; set; } = string.Empty;

	public CommandRuleByteOptions ByteOptions { get; set; } = new CommandRuleByteOptions();

	public CommandRuleStringOptions StringOptions { get; set; } = new CommandRuleStringOptions();
}

public class CommandRuleByteOptions
{
	public int Index { get; set; }

	public byte Byte { get; set; }

	public List<byte> ByteList { get; set; } = new List<byte>();
}

public class CommandRuleStringOptions
{
	public int Index { get; set; }

	/// <summary>
	/// Separator defaults to '\0' when not set.
	/// </summary>
	public char Separator { get; set; }

	public string String { get; set; } = string.Empty;

	public List<string> StringList { get; set; } = new List<string>();
}

public class PosInvoiceItem
{
	public string Text = string.Empty;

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

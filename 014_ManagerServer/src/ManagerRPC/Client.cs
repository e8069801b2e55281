/*
 * Defines protobuf-net message classes for an RPC protocol and a Client that sends them over HTTP.
 * Each public Client method pairs a request type with a response type and a fixed GUID, and hands
 * all three to Execute. Execute serializes the request with protobuf-net, POSTs the bytes to Url
 * followed by a short form of the GUID, and parses the reply body as the response type.
 * ToShortString turns each GUID into a 22-character URL-safe path segment. Calls on one Client
 * share a single WebClient, and every Client instance shares the static Url.
 */
namespace ManagerRPC
{
    using ProtoBuf;
    using System;
    using System.IO;
    using System.Net;

    /// <summary>
    /// Wire numbers here are not in declaration order (1, 2, 8, 10, 11, 3, 9, 12). protobuf-net
    /// matches fields by the ProtoMember number alone, so moving declarations around is harmless,
    /// but renumbering a member changes what a peer using the current numbers reads into it.
    /// </summary>
    [ProtoContract]
    public sealed class GetAccountInfoResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public string Name;
        /// <summary>
        /// Nullable members like this one are left out of the message when null and stay null when
        /// a reply does not carry them, so a caller can tell "not sent" from zero; the plain int
        /// Entities cannot make that distinction and reads 0 in both cases.
        /// </summary>
        [ProtoMember(8)]
        public long? Countdown;
        [ProtoMember(10)]
        public int Entities;
        [ProtoMember(11)]
        public int? Plan;
        /// <summary>
        /// Repeated field with no initializer: when the reply carries no elements, protobuf-net
        /// leaves it null rather than zero-length, so readers should test for null before
        /// iterating.
        /// </summary>
        [ProtoMember(3)]
        public System.Guid[] Extensions;
        /// <summary>
        /// Tag 9 holds a Guid? while Plan at tag 11 is an int?; they are independent fields on the
        /// wire, so a peer that fills only one leaves the other null here.
        /// </summary>
        [ProtoMember(9)]
        public System.Guid? Obsolete_Plan;
        [ProtoMember(12)]
        public string CreditCardDisplayNumber;
    }

    /// <summary>
    /// Credentials travel inside each request rather than being kept on Client, which has no field
    /// for them, so every call must carry Email and Password itself; EntityID and BlobID then pick
    /// what is asked for.
    /// </summary>
    [ProtoContract]
    public sealed class GetBlobRequest
    {
        [ProtoMember(1)]
        public string Email;
        [ProtoMember(2)]
        public string Password;
        [ProtoMember(3)]
        public System.Guid EntityID;
        [ProtoMember(4)]
        public System.Guid BlobID;
    }

    /// <summary>
    /// Beside OK, three separate flags name distinct outcomes. Since false is also what an absent
    /// field deserializes to, a reply that carries none of these fields reads as OK false with
    /// every flag false.
    /// </summary>
    [ProtoContract]
    public sealed class GetBlobResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public string ContentType;
        /// <summary>
        /// The blob arrives whole as part of the reply body, so its full size is held in memory,
        /// once in the buffer UploadData returns and again in this array.
        /// </summary>
        [ProtoMember(3)]
        public byte[] Content;
        [ProtoMember(4)]
        public bool InvalidUsernameOrPassword;
        [ProtoMember(5)]
        public bool EntityAccessDenied;
        [ProtoMember(6)]
        public bool NotFound;
    }

    [ProtoContract]
    public sealed class GetNewObjectsRequest
    {
        [ProtoMember(1)]
        public string Email;
        [ProtoMember(2)]
        public string Password;
        [ProtoMember(3)]
        public System.Guid EntityID;
        /// <summary>
        /// Same long type as GetNewObjectsResponse.Item.Index and PostObjectRequest.ObjectIndex, so
        /// an Index read from a returned item can be passed back here without conversion.
        /// </summary>
        [ProtoMember(4)]
        public long StartIndex;
    }

    [ProtoContract]
    public sealed class GetNewObjectsResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public Item[] Items;
        [ProtoMember(3)]
        public bool InvalidUsernameOrPassword;
        [ProtoMember(4)]
        public bool EntityAccessDenied;
        
        /// <summary>
        /// Each response nests its own Item class with its own tag numbers: here Index is tag 1,
        /// while GetPreviousEntitySnapshotResponse.Item puts ObjectID at tag 1, so the item types
        /// are not interchangeable on the wire.
        /// </summary>
        [ProtoContract]
        public sealed class Item
        {
            [ProtoMember(1)]
            public long Index;
            [ProtoMember(2)]
            public System.Guid ObjectID;
            /// <summary>
            /// Nullable here and in the snapshot item, but a plain Guid in
            /// ImportEntityRequest.Item, so copying such items into an import request needs a
            /// concrete value wherever this is null.
            /// </summary>
            [ProtoMember(3)]
            public System.Guid? ContentType;
            [ProtoMember(4)]
            public byte[] Content;
        }
    }

    [ProtoContract]
    public sealed class GetPreviousEntitySnapshotRequest
    {
        [ProtoMember(1)]
        public string Email;
        [ProtoMember(2)]
        public string Password;
        [ProtoMember(3)]
        public System.Guid EntityID;
        /// <summary>
        /// Nullable, so it is left out of the message when null; a set value goes through
        /// protobuf-net's own DateTime encoding.
        /// </summary>
        [ProtoMember(4)]
        public DateTime? Timestamp;
    }

    [ProtoContract]
    public sealed class GetPreviousEntitySnapshotResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public Item[] Items;
        /// <summary>
        /// This response names its credential flag InvalidEmailOrPassword, unlike the
        /// InvalidUsernameOrPassword fields elsewhere, and has no access-denied flag, so code
        /// reading flags must treat each response type on its own.
        /// </summary>
        [ProtoMember(3)]
        public bool InvalidEmailOrPassword;
        
        [ProtoContract]
        public sealed class Item
        {
            [ProtoMember(1)]
            public System.Guid ObjectID;
            [ProtoMember(2)]
            public System.Guid? ContentType;
            [ProtoMember(3)]
            public byte[] Content;
        }
    }

    [ProtoContract]
    public sealed class GetVersionsRequest
    {
        /// <summary>
        /// Non-nullable and the request's only field, so a caller that never sets it sends the same
        /// value a peer reads for an absent field, DateTime.MinValue.
        /// </summary>
        [ProtoMember(1)]
        public System.DateTime Timestamp;
    }

    [ProtoContract]
    public sealed class GetVersionsResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public Item[] Items;
        
        [ProtoContract]
        public sealed class Item
        {
            [ProtoMember(1)]
            public System.DateTime Timestamp;
            [ProtoMember(2)]
            public string Message;
        }
    }

    /// <summary>
    /// All items travel in one message, so Execute builds the whole serialized request in memory
    /// (the MemoryStream buffer plus its ToArray copy) before any byte is posted.
    /// </summary>
    [ProtoContract]
    public sealed class ImportEntityRequest
    {
        [ProtoMember(1)]
        public string Email;
        [ProtoMember(2)]
        public string Password;
        [ProtoMember(3)]
        public string Name;
        [ProtoMember(4)]
        public Item[] Items;
        
        [ProtoContract]
        public sealed class Item
        {
            [ProtoMember(1)]
            public System.Guid ObjectID;
            [ProtoMember(2)]
            public System.Guid ContentType;
            [ProtoMember(3)]
            public byte[] Content;
        }
    }

    [ProtoContract]
    public sealed class ImportEntityResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public bool InvalidUsernameOrPassword;
    }

    /// <summary>
    /// ContentType is a string here, unlike the Guid-typed content types of the object messages;
    /// PostBlobResponse returns a Guid BlobID of the same type GetBlobRequest takes.
    /// </summary>
    [ProtoContract]
    public sealed class PostBlobRequest
    {
        [ProtoMember(1)]
        public string Email;
        [ProtoMember(2)]
        public string Password;
        [ProtoMember(3)]
        public System.Guid EntityID;
        [ProtoMember(4)]
        public string ContentType;
        [ProtoMember(5)]
        public byte[] Content;
    }

    [ProtoContract]
    public sealed class PostBlobResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public System.Guid BlobID;
        [ProtoMember(3)]
        public bool InvalidUsernameOrPassword;
        [ProtoMember(4)]
        public bool EntityAccessDenied;
    }

    [ProtoContract]
    public sealed class PostObjectRequest
    {
        [ProtoMember(1)]
        public string Email;
        [ProtoMember(2)]
        public string Password;
        [ProtoMember(3)]
        public System.Guid EntityID;
        /// <summary>
        /// Set by the caller; PostObjectResponse reports a clash through its own
        /// ObjectIndexAlreadyTaken flag, so the caller must test that flag to tell this case from
        /// credential or access failures.
        /// </summary>
        [ProtoMember(4)]
        public long ObjectIndex;
        [ProtoMember(5)]
        public System.Guid ObjectID;
        [ProtoMember(6)]
        public System.Guid? ObjectContentType;
        [ProtoMember(7)]
        public byte[] ObjectContent;
    }

    [ProtoContract]
    public sealed class PostObjectResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public bool InvalidUsernameOrPassword;
        [ProtoMember(3)]
        public bool EntityAccessDenied;
        [ProtoMember(4)]
        public bool ObjectIndexAlreadyTaken;
    }

    /// <summary>
    /// Carries a Guid SecretToken in place of Email and Password, and its response reports a
    /// rejected token through InvalidSecretToken.
    /// </summary>
    [ProtoContract]
    public sealed class PutVersionRequest
    {
        [ProtoMember(1)]
        public System.Guid SecretToken;
        [ProtoMember(2)]
        public System.DateTime Timestamp;
        [ProtoMember(3)]
        public string Commit;
        [ProtoMember(4)]
        public string Message;
    }

    [ProtoContract]
    public sealed class PutVersionResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public bool InvalidSecretToken;
    }

    [ProtoContract]
    public sealed class RemoveEntityRequest
    {
        [ProtoMember(1)]
        public string Email;
        [ProtoMember(2)]
        public string Password;
        [ProtoMember(3)]
        public System.Guid EntityID;
    }

    [ProtoContract]
    public sealed class RemoveEntityResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public bool InvalidUsernameOrPassword;
        /// <summary>
        /// Named AccessToEntityDenied here and in RenameEntityResponse where other responses say
        /// EntityAccessDenied; the fields differ in name only, each at tag 3 of its own class.
        /// </summary>
        [ProtoMember(3)]
        public bool AccessToEntityDenied;
    }

    [ProtoContract]
    public sealed class RenameEntityRequest
    {
        [ProtoMember(1)]
        public string Email;
        [ProtoMember(2)]
        public string Password;
        [ProtoMember(3)]
        public System.Guid EntityID;
        [ProtoMember(4)]
        public string NewName;
    }

    [ProtoContract]
    public sealed class RenameEntityResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public bool InvalidUsernameOrPassword;
        [ProtoMember(3)]
        public bool AccessToEntityDenied;
    }

    /// <summary>
    /// Sends the token as a string and no current password; the response splits its failures into
    /// four flags beside OK, tags 2 to 5.
    /// </summary>
    [ProtoContract]
    public sealed class ResetPasswordUsingForgotPasswordTokenRequest
    {
        [ProtoMember(1)]
        public string Email;
        [ProtoMember(2)]
        public string ForgotPasswordToken;
        [ProtoMember(3)]
        public string NewPassword;
    }

    [ProtoContract]
    public sealed class ResetPasswordUsingForgotPasswordTokenResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public bool ForgotPasswordTokenInvalid;
        [ProtoMember(3)]
        public bool NewPasswordInvalid;
        [ProtoMember(4)]
        public bool EmailEmpty;
        [ProtoMember(5)]
        public bool EmailNotFound;
    }

    [ProtoContract]
    public sealed class SendForgotPasswordEmailRequest
    {
        [ProtoMember(1)]
        public string Email;
    }

    [ProtoContract]
    public sealed class SendForgotPasswordEmailResponse
    {
        [ProtoMember(1)]
        public bool OK;
        [ProtoMember(2)]
        public bool EmailEmpty;
        [ProtoMember(3)]
        public bool EmailNotFound;
    }

    [ProtoContract]
    public sealed class ShareEntityRequest
    {
        [ProtoMember(1)]
        public string Email;
        [ProtoMember(2)]
        public string Password;
        /// <summary>
        /// The other account is named by email here, whereas UnshareEntityRequest names it by a
        /// Guid AccountID.
        /// </summary>
        [ProtoMember(3)]
        public string ForeignEmail;
        [ProtoMember(4)]
        public System.Guid EntityID;
    }

    /// <summary>
    /// Only OK is carried, so any failure reads as OK false with no reason attached;
    /// UnshareEntityResponse behaves the same.
    /// </summary>
    [ProtoContract]
    public sealed class ShareEntityResponse
    {
        [ProtoMember(1)]
        public bool OK;
    }

    [ProtoContract]
    public sealed class UnshareEntityRequest
    {
        [ProtoMember(1)]
        public string Email;
        [ProtoMember(2)]
        public string Password;
        [ProtoMember(3)]
        public System.Guid AccountID;
        [ProtoMember(4)]
        public System.Guid EntityID;
    }

    [ProtoContract]
    public sealed class UnshareEntityResponse
    {
        [ProtoMember(1)]
        public bool OK;
    }

    /// <summary>
    /// Each public method is one line that supplies its request type, response type and fixed GUID
    /// to Execute. Calls block until the HTTP reply arrives, and exceptions from WebClient or
    /// protobuf-net reach the caller unchanged because nothing here catches them.
    /// </summary>
    public sealed class Client
    {
        /// <summary>
        /// One WebClient per Client, reused for every call; Proxy = null makes it connect directly
        /// instead of through the system default proxy. A WebClient rejects a second operation
        /// while one is running, so calls on the same Client must not overlap, while separate
        /// Client instances each own their own WebClient.
        /// </summary>
        WebClient webClient = new WebClient() { Proxy = null };

        /// <summary>Where the calls go: the host's RpcUrl setting (a loopback stand-in here).</summary>
        public static string Url = "https://rpc.example/";
        
        /// <summary>
        /// The GUID passed here selects the remote operation through the URL path, so changing it
        /// sends this call to a different path, and two wrappers given the same GUID would POST to
        /// the same address.
        /// </summary>
        public CloudEditionSignUpResponse CloudEditionSignUp(CloudEditionSignUpRequest request)
        {
            return Execute<CloudEditionSignUpRequest, CloudEditionSignUpResponse>(new System.Guid("2216e6bd-c84a-472c-b496-4b8096b2527a"), request);
        }
        
        public VerifyPasswordResponse VerifyPassword(VerifyPasswordRequest request)
        {
            return Execute<VerifyPasswordRequest, VerifyPasswordResponse>(new System.Guid("6f8a9e15-7403-4d4c-b014-b9822c295a17"), request);
        }
        
        public GetServerEditionRevenueLastMonthResponse GetServerEditionRevenueLastMonth(GetServerEditionRevenueLastMonthRequest request)
        {
            return Execute<GetServerEditionRevenueLastMonthRequest, GetServerEditionRevenueLastMonthResponse>(new System.Guid("e4c80ad6-6d13-4278-b823-8b497afc0e89"), request);
        }
        
        public OrderThemeResponse OrderTheme(OrderThemeRequest request)
        {
            return Execute<OrderThemeRequest, OrderThemeResponse>(new System.Guid("0278aa85-6835-4026-94ae-53986f62a68e"), request);
        }
        
        public GetMonthlyRecurringRevenueResponse GetMonthlyRecurringRevenue(GetMonthlyRecurringRevenueRequest request)
        {
            return Execute<GetMonthlyRecurringRevenueRequest, GetMonthlyRecurringRevenueResponse>(new System.Guid("4e991be5-9bba-4bbb-b7ee-87a7584477bc"), request);
        }
        
        public GetServerEditionRevenueThisMonthResponse GetServerEditionRevenueThisMonth(GetServerEditionRevenueThisMonthRequest request)
        {
            return Execute<GetServerEditionRevenueThisMonthRequest, GetServerEditionRevenueThisMonthResponse>(new System.Guid("dbb2442c-dfc6-43f4-a90f-f8f9ef484b40"), request);
        }
        
        public GetSubscriberCountResponse GetSubscriberCount(GetSubscriberCountRequest request)
        {
            return Execute<GetSubscriberCountRequest, GetSubscriberCountResponse>(new System.Guid("26e5a1c9-fb8e-48ba-bbdb-8fb50eb71820"), request);
        }
        
        public ProcessStripeEventResponse ProcessStripeEvent(ProcessStripeEventRequest request)
        {
            return Execute<ProcessStripeEventRequest, ProcessStripeEventResponse>(new System.Guid("2ee92a57-a39e-42c0-895d-30733af1c856"), request);
        }
        
        public PurchaseServerEditionResponse PurchaseServerEdition(PurchaseServerEditionRequest request)
        {
            return Execute<PurchaseServerEditionRequest, PurchaseServerEditionResponse>(new System.Guid("6396f93d-a2a6-4abe-9b30-4e16298662ba"), request);
        }
        
        public GetCustomerResponse GetCustomer(GetCustomerRequest request)
        {
            return Execute<GetCustomerRequest, GetCustomerResponse>(new System.Guid("92e8bbaf-f04d-4df1-b572-c43d3c11e350"), request);
        }
        
        public CancelSubscriptionResponse CancelSubscription(CancelSubscriptionRequest request)
        {
            return Execute<CancelSubscriptionRequest, CancelSubscriptionResponse>(new System.Guid("75ec9af2-36aa-4df4-af89-48d884c6b449"), request);
        }
        
        public PutViewResponse PutView(PutViewRequest request)
        {
            return Execute<PutViewRequest, PutViewResponse>(new System.Guid("83baaca7-45cf-478c-abc0-105bdf8cb147"), request);
        }
        
        public UpdateCreditCardDetailsResponse UpdateCreditCardDetails(UpdateCreditCardDetailsRequest request)
        {
            return Execute<UpdateCreditCardDetailsRequest, UpdateCreditCardDetailsResponse>(new System.Guid("5f9aa671-16d8-40d7-aa52-8277cbbc4425"), request);
        }
        
        public GetSubscriberResponse GetSubscriber(GetSubscriberRequest request)
        {
            return Execute<GetSubscriberRequest, GetSubscriberResponse>(new System.Guid("92004b13-aad8-4091-a79a-81cd04b8ffd7"), request);
        }
        
        public GetCloudSiteResponse GetCloudSite(GetCloudSiteRequest request)
        {
            return Execute<GetCloudSiteRequest, GetCloudSiteResponse>(new System.Guid("79cca00c-a909-4582-8fc9-e312201c7fd9"), request);
        }
        
        public GenerateIdentityResponse GenerateIdentity(GenerateIdentityRequest request)
        {
            return Execute<GenerateIdentityRequest, GenerateIdentityResponse>(new System.Guid("43eef069-c4e8-412d-8b7d-6916770c0e61"), request);
        }
        
        public GetAccountsByEntityResponse GetAccountsByEntity(GetAccountsByEntityRequest request)
        {
            return Execute<GetAccountsByEntityRequest, GetAccountsByEntityResponse>(new System.Guid("583ba6bb-d3cd-4bbc-b604-7dd20aadb628"), request);
        }
        
        public GetCurrentEntitySnapshotResponse GetCurrentEntitySnapshot(GetCurrentEntitySnapshotRequest request)
        {
            return Execute<GetCurrentEntitySnapshotRequest, GetCurrentEntitySnapshotResponse>(new System.Guid("0705d5e1-9480-4c6d-9d00-11cddfa59dc1"), request);
        }
        
        public GetEmailTrackingBeaconResponse GetEmailTrackingBeacon(GetEmailTrackingBeaconRequest request)
        {
            return Execute<GetEmailTrackingBeaconRequest, GetEmailTrackingBeaconResponse>(new System.Guid("ca4f50e6-9e06-4daf-9eaa-d225b9d88ac7"), request);
        }
        
        public GetEntitiesResponse GetEntities(GetEntitiesRequest request)
        {
            return Execute<GetEntitiesRequest, GetEntitiesResponse>(new System.Guid("2359f231-5593-48ab-89da-197919890acb"), request);
        }
        
        public GetHtmlResponse GetHtml(GetHtmlRequest request)
        {
            return Execute<GetHtmlRequest, GetHtmlResponse>(new System.Guid("97593406-d972-4f69-82a6-266204cd61b8"), request);
        }
        
        public GetLatestForumActivityResponse GetLatestForumActivity(GetLatestForumActivityRequest request)
        {
            return Execute<GetLatestForumActivityRequest, GetLatestForumActivityResponse>(new System.Guid("edab9af1-21ba-4d30-a7f6-c2a304e3c245"), request);
        }
        
        public GetPdfResponse GetPdf(GetPdfRequest request)
        {
            return Execute<GetPdfRequest, GetPdfResponse>(new System.Guid("ca009b6b-f939-4f86-b319-fa34fca38f2f"), request);
        }
        
        public GetRpcCodeResponse GetRpcCode(GetRpcCodeRequest request)
        {
            return Execute<GetRpcCodeRequest, GetRpcCodeResponse>(new System.Guid("afb4785b-68b4-4398-94da-46fe15f82ea7"), request);
        }
        
        public GetSubscribersResponse GetSubscribers(GetSubscribersRequest request)
        {
            return Execute<GetSubscribersRequest, GetSubscribersResponse>(new System.Guid("7e89e315-cfb6-44b3-b02c-a93f1714c35a"), request);
        }
        
        public PingFromDesktopEditionResponse PingFromDesktopEdition(PingFromDesktopEditionRequest request)
        {
            return Execute<PingFromDesktopEditionRequest, PingFromDesktopEditionResponse>(new System.Guid("8a94a015-668e-4732-855c-fa66990080e3"), request);
        }
        
        public PostHtmlResponse PostHtml(PostHtmlRequest request)
        {
            return Execute<PostHtmlRequest, PostHtmlResponse>(new System.Guid("c1cfeed9-abee-4cf9-a8df-e473b6aa36f0"), request);
        }
        
        public PutPdfResponse PutPdf(PutPdfRequest request)
        {
            return Execute<PutPdfRequest, PutPdfResponse>(new System.Guid("22a5fa27-745a-4679-92f3-9af30bc57258"), request);
        }
        
        public SendEmailResponse SendEmail(SendEmailRequest request)
        {
            return Execute<SendEmailRequest, SendEmailResponse>(new System.Guid("d61357a5-4db5-4af2-8b5e-a8c260eed753"), request);
        }
        
        public SendHtmlAsPdfResponse SendHtmlAsPdf(SendHtmlAsPdfRequest request)
        {
            return Execute<SendHtmlAsPdfRequest, SendHtmlAsPdfResponse>(new System.Guid("88ead65a-6d48-4643-a61a-0a11939cba08"), request);
        }
        
        public SubscribeResponse Subscribe(SubscribeRequest request)
        {
            return Execute<SubscribeRequest, SubscribeResponse>(new System.Guid("17b96c75-9e87-44fb-8789-13832eed1d73"), request);
        }
        
        public ChangeAccountEmailResponse ChangeAccountEmail(ChangeAccountEmailRequest request)
        {
            return Execute<ChangeAccountEmailRequest, ChangeAccountEmailResponse>(new System.Guid("bf3be14c-f777-4506-a780-06814bcb29b5"), request);
        }
        
        public ChangeAccountNameResponse ChangeAccountName(ChangeAccountNameRequest request)
        {
            return Execute<ChangeAccountNameRequest, ChangeAccountNameResponse>(new System.Guid("7b76c174-3127-4eb4-85dc-d0f488317aaa"), request);
        }
        
        public ChangeAccountPasswordResponse ChangeAccountPassword(ChangeAccountPasswordRequest request)
        {
            return Execute<ChangeAccountPasswordRequest, ChangeAccountPasswordResponse>(new System.Guid("263011ee-8ff6-4922-b96d-7b9505181b18"), request);
        }
        
        public CreateEntityResponse CreateEntity(CreateEntityRequest request)
        {
            return Execute<CreateEntityRequest, CreateEntityResponse>(new System.Guid("478eac63-f477-4530-bab6-cfb4feffdfa8"), request);
        }
        
        /// <summary>
        /// Returns the GetAccountInfoResponse defined above, so both Plan and Obsolete_Plan come
        /// back as whatever the reply carried, each possibly null.
        /// </summary>
        public GetAccountInfoResponse GetAccountInfo(GetAccountInfoRequest request)
        {
            return Execute<GetAccountInfoRequest, GetAccountInfoResponse>(new System.Guid("e23552b5-a984-4e9e-aaab-9e9b441245cd"), request);
        }
        
        public GetBlobResponse GetBlob(GetBlobRequest request)
        {
            return Execute<GetBlobRequest, GetBlobResponse>(new System.Guid("ca9ca9e5-9ca2-40fe-a5eb-c6c88486a8f2"), request);
        }
        
        /// <summary>
        /// The reply comes back in one piece, so every returned Item and its Content is buffered in
        /// memory before this method returns.
        /// </summary>
        public GetNewObjectsResponse GetNewObjects(GetNewObjectsRequest request)
        {
            return Execute<GetNewObjectsRequest, GetNewObjectsResponse>(new System.Guid("e193fa70-83f6-4f5c-b54d-e3a5b1d55189"), request);
        }
        
        public GetPreviousEntitySnapshotResponse GetPreviousEntitySnapshot(GetPreviousEntitySnapshotRequest request)
        {
            return Execute<GetPreviousEntitySnapshotRequest, GetPreviousEntitySnapshotResponse>(new System.Guid("19a8b651-f50d-416c-874f-721412f4f9a8"), request);
        }
        
        public GetVersionsResponse GetVersions(GetVersionsRequest request)
        {
            return Execute<GetVersionsRequest, GetVersionsResponse>(new System.Guid("f71b15eb-33d1-482e-98dc-0950d1485e86"), request);
        }
        
        public ImportEntityResponse ImportEntity(ImportEntityRequest request)
        {
            return Execute<ImportEntityRequest, ImportEntityResponse>(new System.Guid("30fbe7fd-9f2e-45f8-b76b-0de687db8f51"), request);
        }
        
        public PostBlobResponse PostBlob(PostBlobRequest request)
        {
            return Execute<PostBlobRequest, PostBlobResponse>(new System.Guid("20c4e7b3-91b5-4c6d-977b-f7de6c851c47"), request);
        }
        
        /// <summary>
        /// A rejected index comes back as ObjectIndexAlreadyTaken with OK false rather than as an
        /// exception, so the caller has to inspect the response.
        /// </summary>
        public PostObjectResponse PostObject(PostObjectRequest request)
        {
            return Execute<PostObjectRequest, PostObjectResponse>(new System.Guid("a39b0d3c-a727-4189-add7-3c84f5fb36c1"), request);
        }
        
        /// <summary>
        /// Same path as the other wrappers; the SecretToken rides in the protobuf body, not in any
        /// HTTP header.
        /// </summary>
        public PutVersionResponse PutVersion(PutVersionRequest request)
        {
            return Execute<PutVersionRequest, PutVersionResponse>(new System.Guid("4ce801c5-8c29-400a-bad2-f4d8c3c142c6"), request);
        }
        
        public RemoveEntityResponse RemoveEntity(RemoveEntityRequest request)
        {
            return Execute<RemoveEntityRequest, RemoveEntityResponse>(new System.Guid("6b2ca8ec-fb5a-43c8-9154-e7a82791e7dd"), request);
        }
        
        public RenameEntityResponse RenameEntity(RenameEntityRequest request)
        {
            return Execute<RenameEntityRequest, RenameEntityResponse>(new System.Guid("a62cf57e-7b42-410e-8f6b-373915dd47ce"), request);
        }
        
        public ResetPasswordUsingForgotPasswordTokenResponse ResetPasswordUsingForgotPasswordToken(ResetPasswordUsingForgotPasswordTokenRequest request)
        {
            return Execute<ResetPasswordUsingForgotPasswordTokenRequest, ResetPasswordUsingForgotPasswordTokenResponse>(new System.Guid("b2b02db0-e42a-4823-8738-94bc68f06c27"), request);
        }
        
        public SendForgotPasswordEmailResponse SendForgotPasswordEmail(SendForgotPasswordEmailRequest request)
        {
            return Execute<SendForgotPasswordEmailRequest, SendForgotPasswordEmailResponse>(new System.Guid("8842cff1-7c68-45a1-9d27-81d86a777cf3"), request);
        }
        
        public ShareEntityResponse ShareEntity(ShareEntityRequest request)
        {
            return Execute<ShareEntityRequest, ShareEntityResponse>(new System.Guid("009693ed-2c34-4fe7-ae78-4540fe72d58c"), request);
        }
        
        public UnshareEntityResponse UnshareEntity(UnshareEntityRequest request)
        {
            return Execute<UnshareEntityRequest, UnshareEntityResponse>(new System.Guid("6d1242ae-ab8c-417b-a0dd-5e1091090907"), request);
        }
        
        /// <summary>
        /// Shared by every wrapper: REQUEST and RESPONSE must be types protobuf-net can serialize,
        /// such as the ProtoContract classes above. The request is serialized, copied out, sent as
        /// the POST body, and the reply bytes are parsed as RESPONSE; a non-success HTTP status
        /// makes UploadData throw a WebException instead of returning.
        /// </summary>
        private RESPONSE Execute<REQUEST, RESPONSE>(System.Guid guid, REQUEST request)
        {
            MemoryStream memoryStream = new MemoryStream();
            // The whole message is written before anything is sent, so the body is complete and
            // its length known when the upload starts.
            ProtoBuf.Serializer.Serialize<REQUEST>((Stream) memoryStream, request);
            // The address is Url with the 22-character segment appended directly, so Url needs a
            // trailing slash for the segment to form its own path part. Url is static and read on
            // every call, so changing it retargets later calls from every Client instance.
            byte[] output = webClient.UploadData(Url + ToShortString(guid), "POST", memoryStream.ToArray());
            // A fresh MemoryStream over the reply starts at position 0, so protobuf-net reads the
            // body from its first byte.
            RESPONSE response = ProtoBuf.Serializer.Deserialize<RESPONSE>((Stream) new MemoryStream(output));
            return response;
        }
        
        /// <summary>
        /// Base64 of the GUID's 16 bytes is five full 3-byte groups (20 characters) plus one
        /// leftover byte (2 characters and two "=" of padding), 24 in all. Substring(0, 22) drops
        /// the padding, and swapping "/" for "_" and "+" for "-" gives the URL-safe Base64
        /// alphabet, so the segment needs no escaping. ToByteArray stores the first three GUID
        /// fields little-endian, so the segment follows that byte order, not the GUID's text order.
        /// </summary>
        private string ToShortString(System.Guid guid)
        {
            return Convert.ToBase64String(guid.ToByteArray()).Substring(0, 22).Replace("/", "_").Replace("+", "-");
        }
    }
}

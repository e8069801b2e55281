namespace ZenbeTra.Services.Feedback;

public interface IFeedbackService
{
    Task<string?> Upload(byte[] data, string name, long size);

    Task<ResultJira?> UploadImage(string file, string fileName, long size);

    Task<ResultJira?> UploadAttachment(byte[] payload, string filename, long size);

    Task<bool> SendFeedBack(string name, string email, string title, string description, string image, string instanceId);
}

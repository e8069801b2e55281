using ZenbeTra.Services.Feedback;

namespace ZenbeTra.Tests;

public class FeedbackTests
{
    [Fact]
    public async Task FeedbackWithItsScreenshotArrivesAtTheCollector()
    {
        using var server = new FeedbackCollector.Server.FeedbackCollectorServer();
        ZenbeTra.Services.ServiceConstants.Feedback.Address = server.BaseAddress.ToString();
        var feedback = new FeedbackService();

        var image = await feedback.Upload(new byte[] { 1, 2, 3 }, "shot.jpg", 3);
        Assert.True(await feedback.SendFeedBack("Ana", "ana@example.com", "No video", "Tile stays black", image, "inst-7"));

        Assert.Equal(new byte[] { 1, 2, 3 }, server.Attachments[image].Data);
        var fields = Assert.Single(server.Feedbacks).ToLookup(f => f.Key, f => f.Value).ToDictionary(g => g.Key, g => g.Last());
        Assert.Equal("No video", fields["summary"]);
        Assert.StartsWith("Tile stays black\n Version: ", fields["description"]);
        Assert.EndsWith("\n SO: Linux\n InstanceId: inst-7", fields["description"]);
        Assert.Equal(("Ana", "ana@example.com", image), (fields["fullname"], fields["email"], fields["filetoconvert"]));
    }
}

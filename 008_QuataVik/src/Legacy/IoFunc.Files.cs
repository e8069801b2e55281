namespace QuataVik.Legacy;

internal partial class IoFunc
{
    private const int ReplaceFileAttempts = 5;
    private static readonly TimeSpan ReplaceFileRetryDelay = TimeSpan.FromMilliseconds(200);

    /// <summary>
    /// Moves the written temporary file over the target. An imaging program may hold the target
    /// open for a moment, so a sharing failure is retried a few times before it is thrown.
    /// </summary>
    private static void ReplaceFileWithRetry(string temporaryFileName, string fullFileName)
    {
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                File.Move(temporaryFileName, fullFileName, overwrite: true);
                return;
            }
            catch (IOException) when (attempt < ReplaceFileAttempts)
            {
                Thread.Sleep(ReplaceFileRetryDelay);
            }
            catch (UnauthorizedAccessException) when (attempt < ReplaceFileAttempts)
            {
                Thread.Sleep(ReplaceFileRetryDelay);
            }
        }
    }
}

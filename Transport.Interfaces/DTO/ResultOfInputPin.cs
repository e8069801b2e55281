namespace Transport.Interfaces.DTO
{
    /// <summary>
    /// The answer to a PIN request: whether the user confirmed, and the PIN entered.
    /// </summary>
    public class ResultOfInputPin
    {
        public ResultOfInputPin(bool successButtonClick, string resultPassword)
        {
            SuccessButtonClick = successButtonClick;
            ResultPassword = resultPassword;
        }

        public bool SuccessButtonClick { get; }

        public string ResultPassword { get; }
    }
}

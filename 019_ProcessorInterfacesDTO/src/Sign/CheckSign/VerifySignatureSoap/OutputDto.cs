/*
 * Wraps a CheckSignBaseDto as this check's own result type.
 */
using Processor.Interfaces.DTO.Sign.Common;

namespace Processor.Interfaces.DTO.Sign.CheckSign.VerifySignatureSoap;

public class OutputDto : CheckSignBaseDto
{
    /// <summary>
    /// A null dto throws NullReferenceException, and the copy shares the same SignsInfo list
    /// instance.
    /// </summary>
    public static OutputDto Convert(CheckSignBaseDto dto)
    {
        return new OutputDto
        {
            IsSignOk = dto.IsSignOk,
            SignsCount = dto.SignsCount,
            SignsInfo = dto.SignsInfo
        };
    }
}

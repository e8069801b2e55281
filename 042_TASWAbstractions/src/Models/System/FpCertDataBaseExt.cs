using TA.SW.Abstractions.Models.Base;

namespace TA.SW.Abstractions.Models.System
{
    public class FpCertDataBaseExt : FpCertDataBase
    {
        public bool IsCertNewQES { get; set; }
        public bool IsFirstPerson { get; set; }
    }
}

namespace API_Shared.DTO.Ilegitim_81;

/// <summary>
/// One ilD-81 root of the local device config (<see cref="QuataVik.Models.Ilegal81RootsCfgFile"/>);
/// no file reads a member of it.
/// </summary>
public class Ilegal81RootCfg
{
}

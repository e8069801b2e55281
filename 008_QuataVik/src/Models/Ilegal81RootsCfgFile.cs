using System.Collections.Generic;
using API_Shared.DTO.Ilegitim_81;
using QuataVik.DTO.Propojka;

namespace QuataVik.Models;

/// <summary>
/// Local device config ilD-81 roots.
/// </summary>
public class Ilegal81RootsCfgFile
{
    /// <summary>
    /// Starts as an empty list, so a config file with no roots deserializes to an empty list rather
    /// than null.
    /// </summary>
    public List<Ilegal81RootCfg> Ilegal81Roots { get; set; } = new();
}

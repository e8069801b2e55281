/*
 * Newtonsoft.Json maps a JSON object holding a "settings" array onto these classes, with one
 * EffectSetting per array entry.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LandeRix.Models;
public class EffectSettingsRoot{
    [JsonProperty("settings")]
    public List<EffectSetting>? Settings { get; set; }
}
public class EffectSetting{    
    [JsonProperty("paramName")]
    public string ParamName { get; set; }
    [JsonProperty("type")]
    public string Type { get; set; }
    /// <summary>
    /// Typed as object, so the default can be a number, string, bool or nested JSON value.
    /// </summary>
    [JsonProperty("defaultValue")]
    public object DefaultValue { get; set; }
    [JsonProperty("options")]
    public List<List<string>> Options { get; set; }
}

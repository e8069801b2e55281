/*
 * Plain data shapes for JSON payloads read through Newtonsoft.Json, whose JsonProperty attributes
 * map the wire keys onto these properties. CloudEffectRoot wraps the list of effect entries found
 * under "effects", while the coordinate classes carry point positions and the OAuth classes carry
 * a device's token exchange.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Newtonsoft.Json;

namespace LandeRix.Models
{
    public class CloudEffectRoot
    {
        [JsonProperty("effects")] public List<CloudEffect> Effects { get; set; }

    }

    public class CloudEffect
    {
        [JsonProperty("uuid")] public string Uuid { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("type")] public string Type { get; set; }
        [JsonProperty("imageUrl")] public string ImageUrl { get; set; }
        [JsonProperty("contentUrl")] public string ContentUrl { get; set; }
        [JsonProperty("category")] public string Category { get; set; }
        /// <summary>
        /// Params binds the "params" value as a plain string and is not parsed further in this
        /// code.
        /// </summary>
        [JsonProperty("params")] public string Params { get; set; }
        [JsonProperty("ledProfiles")] public List<string> LedProfiles { get; set; }
        [JsonProperty("layoutType")] public List<string> LayoutType { get; set; }
    }

    public class Coordinate
    {

        [JsonProperty("x")] public float X { get; set; }
        [JsonProperty("y")] public float Y { get; set; }
        [JsonProperty("z")] public float Z { get; set; }
    }

    /// <summary>
    /// MappedCoordinate has no attributes and uses integer axes, unlike the float axes of
    /// Coordinate.
    /// </summary>
    public class MappedCoordinate
    {
        public int Index { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
    }
    /// <summary>
    /// EditCoordinate inherits the float X, Y and Z and their JSON names, adding an index and flags
    /// for visibility and selection.
    /// </summary>
    public class EditCoordinate : Coordinate
    {

        public int Index { get; set; }
        public bool Visible { get; set; }
        public bool Selected { get; set; }
    }

    public class DeviceOAuth
    {
        [JsonProperty("authentication_token")] public string Token { get; set; }
        [JsonProperty("authentication_token_expires_in")] public int TokenExpirationLength { get; set; }
        /// <summary>
        /// ExpirationTimeUTC has no JSON key and is not computed from TokenExpirationLength in this
        /// code.
        /// </summary>
        public DateTime ExpirationTimeUTC { get; set; }

        /// <summary>
        /// The hyphenated key cannot be a C# identifier, so the attribute maps it.
        /// </summary>
        [JsonProperty("challenge-response")] public string ChallengeResponse { get; set; }
        [JsonProperty("code")] public int Response_code { get; set; }


        public string IPAddress { get; set; }
        /// <summary>
        /// Newtonsoft matches property names without regard to case by default, so a "result" or
        /// "Result" key binds here.
        /// </summary>
        public Result result { get; set; }

    }

    public class Result
    {
        public int code { get; set; }
    }


}

/*
 * Shared contract data: a product-line enum, a serializable request that toggles advanced color
 * for one adapter target, a two-flag result, and constants for the pipe name and verification key.
 */
using System;

namespace PelneZaContracts.DataType
{
    public enum ProductLine
    {
        ProArt = 0,
        Medical = 1,
        ThirdParty = 2,
        NonSupport = 3,
        ProArt_Studio = 4
    }

    [Serializable]
    public class AdvancedColorRequest
    {
        public uint AdapterIdLowPart;
        public int AdapterIdHighPart;
        public uint TargetId;
        public bool EnableAdvancedColor;
    };

    public class PelneZaResult
    {
        /// <summary>
        /// Both flags start false, so a new instance reports neither success nor a true result.
        /// </summary>
        public bool isSuccess { get; set; } = false;
    
        public bool result { get; set; } = false;
    }

    public static class ProArtConstants
    {
        public const string PelneZaPipeName = "PelneZaPipe";
        public const string ServiceVerifyKey = "<service-verify-key>";

    }
}

/*
 * JSON model of a material type code and count; Type casts the raw code to MaterialType without
 * checking it is a defined member.
 */
using System;
using Newtonsoft.Json;


namespace Mellavio
{
    public class Material
    {
        [JsonProperty("MatTypeCode")]
        public int MatTypeCode { get; set; }

        [JsonProperty("Count")]
        public int Count { get; set; }

        public MaterialType Type => (MaterialType)MatTypeCode;
    }
}

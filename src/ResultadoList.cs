/*
 * One page of a collection response: the records plus the context and next-page link annotations.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace B2CGraphClientCore
{
    public class ResultadoList
    {
        [JsonProperty("@odata.context")]
        public string context { get; set; }
        [JsonProperty("@odata.nextLink")]
        public string nextLink { get; set; }

        public ResultadoValue[] value { get; set; }
    }
}

/*
 * Single-user response: the user fields plus the @odata.context annotation.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace B2CGraphClientCore
{
    public class ResultadoItem: ResultadoValue
    {
        [JsonProperty("@odata.context")]
        public string context { get; set; }

        public ResultadoItem()
        {
        }
    }
}

/*
 * Wrapper for the value array that GetExtensions reads from the extension properties response.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace B2CGraphClientCore
{
    public class resultado
    {
        public userdata[] value { get; set; }
    }
}

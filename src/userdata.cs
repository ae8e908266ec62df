/*
 * One extension property entry; only objectId is read, and other JSON fields are ignored.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace B2CGraphClientCore
{
    public class userdata
    {
        public string objectId { get; set; }
    }
}

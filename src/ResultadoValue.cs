/*
 * Newtonsoft maps each Graph user record here. Extension attributes are bound by their full
 * prefixed JSON names, so these strings must match the tenant's attribute names exactly or the
 * properties stay null. NullValueHandling.Ignore skips JSON nulls, so those properties keep their
 * default value.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace B2CGraphClientCore
{
    public class ResultadoValue
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("displayName")]
        public string displayName { get; set; }
        [JsonProperty("extension_B2C_EXTENSIONS_APP_ID_apptenant", NullValueHandling = NullValueHandling.Ignore)]
        public string Tenant { get; set; }
        [JsonProperty("extension_B2C_EXTENSIONS_APP_ID_permisoCliente", NullValueHandling = NullValueHandling.Ignore)]
        public string PermisoCliente { get; set; }
        [JsonProperty("extension_B2C_EXTENSIONS_APP_ID_rolTms", NullValueHandling = NullValueHandling.Ignore)]
        public string RolTms { get; set; }
        [JsonProperty("extension_B2C_EXTENSIONS_APP_ID_menuTms", NullValueHandling = NullValueHandling.Ignore)]
        public string MenuTms { get; set; }
        [JsonProperty("extension_B2C_EXTENSIONS_APP_ID_menuTms2", NullValueHandling = NullValueHandling.Ignore)]
        public string MenuTms2 { get; set; }

        public ResultadoIdentity[] identities { get; set; }
    }
}

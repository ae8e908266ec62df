/*
 * Holds static, mutable configuration shared by the client; these fields are read directly
 * whenever URLs and tokens are built. The endpoint, suffix, tenant and client fields start as null
 * and must be assigned before any Graph call. InitDefault fills in the instance, endpoint and
 * version but leaves the tenant, suffix and credentials unchanged.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace B2CGraphClientCore
{
    public static partial class Globals
    {
        //Tenant details to be configured on App.config
        public static string aadInstance = null;
        public static string aadGraphResourceId = "00000003-0000-0000-c000-000000000000";
        public static string aadGraphEndpoint = null;
        public static string aadGraphSuffix = null;
        public static string aadGraphVersion = "2023-04-11";
        public static string Tenant = null;
        public static string ClientId = null;
        public static string ClientSecret = null;

        /// <summary>
        /// Установка параметров по умолчанию
        /// </summary>
        static void InitDefault()
        {
            aadInstance = "https://login.microsoftonline.com/";
            aadGraphResourceId = "00000003-0000-0000-c000-000000000000";
            aadGraphEndpoint = "https://graph.microsoft.com/";
            aadGraphVersion = "beta";
        }
    }
}

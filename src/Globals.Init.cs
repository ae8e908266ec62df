/*
 * Loads the Graph client's connection settings and builds the shared MSAL confidential client from
 * them. InitDefault runs first, then each App.config key that is present overrides its value, so a
 * missing key keeps the default. Init must run before Scopes or AuthClient are used.
 */
using System.Configuration;
using System.IO;
using Microsoft.Identity.Client;

namespace B2CGraphClientCore
{
    public static partial class Globals
    {
        //Extension attributes to be returned, separated by commas
        public static string Extensions = null;

        public static string[] Scopes = null;
        public static IConfidentialClientApplication AuthClient = null;

        //Output files
        public static StreamWriter StreamWriter = null;
        public static StreamWriter StreamError = null;

        /// <summary>
        /// Чтение параметров из App.config
        /// </summary>
        public static void Init()
        {
            InitDefault();

            var settings = ConfigurationManager.AppSettings;
            aadInstance = settings["aadInstance"] ?? aadInstance;
            aadGraphResourceId = settings["aadGraphResourceId"] ?? aadGraphResourceId;
            aadGraphEndpoint = settings["aadGraphEndpoint"] ?? aadGraphEndpoint;
            aadGraphSuffix = settings["aadGraphSuffix"] ?? aadGraphSuffix;
            aadGraphVersion = settings["aadGraphVersion"] ?? aadGraphVersion;
            Tenant = settings["Tenant"] ?? Tenant;
            ClientId = settings["ClientId"] ?? ClientId;
            ClientSecret = settings["ClientSecret"] ?? ClientSecret;
            Extensions = settings["Extensions"] ?? Extensions;

            // The client-credentials flow asks for the resource's .default scope, so a resource id
            // R gives the single scope R/.default.
            Scopes = new[] { aadGraphResourceId + "/.default" };
            // The authority is aadInstance and Tenant joined with no separator, so any slash
            // between them must come from aadInstance.
            AuthClient = ConfidentialClientApplicationBuilder.Create(ClientId)
                .WithClientSecret(ClientSecret)
                .WithAuthority(aadInstance + Tenant)
                .Build();
        }
    }
}

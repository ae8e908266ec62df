/*
 * Console entry point that runs a fixed sequence against the tenant: configure Globals, write the
 * user report to a file, look up extension properties and applications, fetch one user with
 * timing, then create a sample user. The calls are awaited in order, and the finally block closes
 * the shared report and error writers even when a Graph call throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace B2CGraphClientCore
{
    /*
     * This sample illastrates how to perform CRUD operations on Azure AD B2C using Microsoft Graph.
     * */
    public static partial class Program
    {
        public static async Task Main(string[] args)
        {
            // Date
            var date1 = DateTime.Now;
            var date2 = DateTime.Now;

            // Initialize the Graph client
            B2CGraphClient service = new B2CGraphClient();

            Dictionary<string, string> listResult = new Dictionary<string, string>();

            try
            {
                /*
                * SET APP.CONFIG
                * */
                Globals.Init();

                // Opens Globals.StreamWriter on this relative file name in the working directory;
                // the finally block closes it later.
                await service.SaveUsersReport(@"tenant_user_info.txt");

                var extensionId = await service.GetExtensions("EXTENSIONS_APP_OBJECT_ID");

                var applications = await service.GetApplications(string.Empty);

                /*
               * GET USER
               * */
                var user = "USER_OBJECT_ID";
                {
                    // The two timestamps bracket the lookup, so the printed TimeSpan is the
                    // elapsed time of one GetUserByObjectId call.
                    date1 = DateTime.Now;
                    ConsoleInfo("GET USER: " + user);
                    var info = await service.GetUserByObjectId(user);
                    foreach (var item in info)
                    {
                        ConsoleInfo(item.displayName + " : " + item.id);
                        ConsoleInfo("");
                    }

                    date2 = DateTime.Now;
                    ConsoleInfo(date2 - date1);
                }

                /*
                * CREATE USER
                * */
                string createUser = @"{'accountEnabled':true,
                                    'displayName':'Sample Tenant User',
                                    'creationType':'LocalAccount',
                                    'identities':[{'signInType':'emailAddress','issuer':'tenant.example','issuerAssignedId':'sample.user@tenant.example'}],
                                      'passwordProfile': {'password': '<PASSWORD>', 'forceChangePasswordNextLogin': false},
                                      'extension_B2C_EXTENSIONS_APP_ID_permisoCliente':'0',
                                      'extension_B2C_EXTENSIONS_APP_ID_rolTms':'21',
                                      'extension_B2C_EXTENSIONS_APP_ID_menuTms':'ddd,aaa,fff',
                                      'extension_B2C_EXTENSIONS_APP_ID_menuAdministracion':'field2',
                                      'passwordPolicies': 'DisablePasswordExpiration'}";

                // This JSON uses single-quoted strings and is posted as written, without being
                // parsed locally.
                var userJson = await service.CreateUser(createUser);

                foreach (var it in listResult)
                    ConsoleInfo("Objeto creado: " + it.Key + ": " + it.Value);

                ConsoleInfo("");

                // Waits for a key so the console output stays visible before the writers are
                // closed.
                Console.ReadKey();
            }
            finally
            {
                if (Globals.StreamWriter != null)
                    Globals.StreamWriter.Close();

                if (Globals.StreamError != null)
                    Globals.StreamError.Close();
            }
        }
    }
}

/*
 * Wraps Microsoft Graph calls for an Azure AD B2C tenant: each public method builds a relative
 * path and hands it to CallGraphApi, which gets a client-credentials token, sends the HTTP
 * request, and returns either the raw body or the body deserialized into ResultadoList or
 * ResultadoItem. Read methods turn ResultadoValue records into flat CountRetInfo objects through
 * ConvertToResult. SaveUsersReport also rearranges the login fields, opens the shared
 * Globals.StreamWriter when given a path, and writes the sorted records through WriteReportInfo.
 * Endpoint, tenant and credential values are all read from static Globals fields, so they must be
 * set before any call.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Collections;
using Microsoft.Identity.Client;

namespace B2CGraphClientCore
{
    //Class for performing Azure AD Graph CRUD operations from a client side app.
    public partial class B2CGraphClient
    {
        /*
        * Query the Microsoft Graph API using HTTP calls and return the response
        */
        private async Task<T> CallGraphApi<T>(
            string api,
            bool esLista,
            HttpMethod method,
            string json = null)
            where T : class
        {
            // Holds the response body so it can be returned or deserialized after the request
            // block ends.
            string szRetorno = "";
            // The version parameter is joined with & when the path already has a query and with ?
            // otherwise, so "/users?$top=5" ends in "&api-version=" and "/users" ends in
            // "?api-version=". The pieces are joined as they are, so the endpoint must end with a
            // slash and the api path must start with one.
            string url = Globals.aadGraphEndpoint +
                        Globals.Tenant +
                        api +
                        (api.Contains("?") ? "&" : "?") + "api-version=" + Globals.aadGraphVersion;

            // A new token is requested on every call, with an authority built from
            // Globals.aadGraphSuffix plus the tenant. If token acquisition fails, the exception
            // reaches the caller before any request is built.
            var result = await Globals.AuthClient
                .AcquireTokenForClient(Globals.Scopes)
                .WithAuthority(Globals.aadGraphSuffix + Globals.Tenant)
                .ExecuteAsync();
            string token = result.AccessToken;

            HttpClient http = new HttpClient();
            // Requests may run for up to ten minutes before HttpClient cancels them.
            http.Timeout = TimeSpan.FromMinutes(10);
            {
                using var request = new HttpRequestMessage(method, url);

                request.Headers.Add("Accept", "application/json;odata.metadata=minimal;odata.streaming=true");
                request.Headers.Add("Authorization", "Bearer " + token);

                // A body is attached only for POST, PATCH or DELETE with non-empty JSON. GET
                // calls, and DELETE without JSON, send no content.
                if ((method == HttpMethod.Post || method == HttpMethod.Patch || method == HttpMethod.Delete) && !String.IsNullOrEmpty(json))
                {
                    StringContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");
                    request.Content = httpContent;
                }

                HttpResponseMessage response = await http.SendAsync(request);

                // The body is read before the status check so that, on a non-success status, the
                // service's error text becomes the ApplicationException message.
                szRetorno = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new System.ApplicationException(szRetorno);
                }

                http.Dispose();
            }

            // When T is string, the raw body is returned unparsed; this is how the create, update,
            // delete and application calls get their text.
            if (typeof(T) == typeof(string))
                return (T)(object)szRetorno;

            // Otherwise esLista picks the target type. T must match it (ResultadoList when true,
            // ResultadoItem when false), or the cast throws InvalidCastException.
            if (esLista)
            {
                ResultadoList userList = JsonConvert.DeserializeObject<ResultadoList>(szRetorno);
                return (T)(object)userList;
            }
            else
            {
                ResultadoItem singleUser = JsonConvert.DeserializeObject<ResultadoItem>(szRetorno);
                return (T)(object)singleUser;
            }
        }

        /// <summary>
        /// Retrieves Azure AD user by its object id
        /// </summary>
        /// <param name="objectId">Object id to search</param>
        /// <returns></returns>
        public async Task<IEnumerable<CountRetInfo>> GetUserByObjectId(string objectId)
        {
            string api = "/users/" + objectId;

            ResultadoItem resultado = await CallGraphApi<ResultadoItem>(api, false, HttpMethod.Get);

            // Wraps the single record in a list so callers get the same IEnumerable shape as the
            // listing methods.
            List<CountRetInfo> retInfo = new List<CountRetInfo> { ConvertToResult(resultado) };

            return retInfo;
        }

        /// <summary>
        ///  Retrieve all users in the tenant
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetAllUsers(string query)
        {
            // By default backend service returns only 100 results.
            // Implement paging https://developer.microsoft.com/en-us/graph/docs/concepts/paging if there is a need for more
            string api = "/users" + (string.IsNullOrEmpty(query) ? "" : "?" + query);

            // A non-empty query is appended after ?, so CallGraphApi adds the version with &. An
            // empty or null query gives the bare "/users" path.
            ResultadoList resultado = await CallGraphApi<ResultadoList>(api, true, HttpMethod.Get);

            // Each returned record is flattened through ConvertToResult, and the list is
            // serialized back to JSON text for the caller.
            var objRetorno = resultado.value.ToList().ConvertAll(r => ConvertToResult(r));

            var json = JsonConvert.SerializeObject(objRetorno);

            return json;
        }

        /// <summary>
        /// Copies the listed fields from a Graph record into a CountRetInfo; a null record yields
        /// an object with every property null. Only identity arrays with exactly one or two entries
        /// fill login1 and login2 from issuerAssignedId, so an empty array or one with three or
        /// more entries leaves both logins null.
        /// </summary>
        static CountRetInfo ConvertToResult(ResultadoValue resultado)
        {
            var result = new CountRetInfo();

            if (resultado != null)
            {
                result.displayName = resultado.displayName;
                result.id = resultado.id;

                result.tenant = resultado.Tenant;
                result.permisoCliente = resultado.PermisoCliente;
                result.rolTms = resultado.RolTms;
                result.menuTms = resultado.MenuTms;
                result.menuTms2 = resultado.MenuTms2;

                if (resultado.identities != null)
                {
                    if (resultado.identities.Length == 2)
                    {
                        result.login1 = resultado.identities[0].issuerAssignedId;
                        result.login2 = resultado.identities[1].issuerAssignedId;
                    }
                    else if (resultado.identities.Length == 1)
                    {
                        result.login1 = resultado.identities[0].issuerAssignedId;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Получение отчета о пользователях
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public async Task<IEnumerable<CountRetInfo>> SaveUsersReport(string path = null)
        {
            string api = "/users";

            ResultadoList resultado = await CallGraphApi<ResultadoList>(api, true, HttpMethod.Get);

            var objRetorno = resultado.value.ToList().ConvertAll(r => ConvertToResult(r));

            for (int i = 0; i < objRetorno.Count; i++)
            {
                var info = objRetorno[i];

                var login = "";
                var last = info.login1;
                if (!string.IsNullOrEmpty(info.login2))
                {
                    if (info.login2.IndexOf("@") >= 0 && !info.login2.EndsWith("@tenant.example"))
                    {
                        login = info.login2;
                        last = info.login1;
                    }
                }

                info.login1 = login;
                info.login2 = last;
            }

            if (!string.IsNullOrEmpty(path))
            {
                // A path without an extension is treated as a folder and gets out.txt inside it,
                // so reports becomes reports combined with out.txt, while tenant_user_info.txt
                // stays unchanged.
                if (Path.GetExtension(path).ToLower() == "")
                    path = Path.Combine(path, "out.txt");

                var dirName = Path.GetDirectoryName(path);
                // A bare file name has an empty directory part, so no folder is created and the
                // file is written relative to the working directory.
                if (!string.IsNullOrEmpty(dirName) && !Directory.Exists(dirName))
                    Directory.CreateDirectory(dirName);

                // The writer overwrites any existing file, uses UTF-16 encoding and is stored in
                // Globals for the report output. It stays open after this method returns; Program
                // closes it in its finally block.
                Globals.StreamWriter = new StreamWriter(path, false, System.Text.Encoding.Unicode);
            }

            // This runs even when no path is given, in which case no new writer is opened here.
            WriteReportInfo(objRetorno);

            // Flush writes buffered text to the file without closing it, so later writes through
            // the same writer still work.
            if (Globals.StreamWriter != null)
                Globals.StreamWriter.Flush();

            return objRetorno;

        }

        /// <summary>
        ///  Create a new user in the tenant
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public async Task<string> CreateUser(string json)
        {
            string api = "/users";

            // The caller's JSON is posted unchanged, and the raw response body is returned rather
            // than a parsed object.
            return await CallGraphApi<string>(api, false, HttpMethod.Post, json);
        }

        public async Task<string> CreateUserList(IEnumerable lista)
        {
            string api = "/users/";
            string result = string.Empty;

            // Items are serialized with Newtonsoft and posted one at a time. Only the last
            // response is returned, and an empty sequence returns an empty string. A failing item
            // throws and stops the remaining posts.
            foreach (var itemList in lista)
            {
                var serializedMyClass = JsonConvert.SerializeObject(itemList);

                result = await CallGraphApi<string>(api, false, HttpMethod.Post, serializedMyClass);
            }

            return result;
        }

        /// <summary>
        /// Update an existing user in the tenant
        /// </summary>
        /// <param name="objectId"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public async Task<string> UpdateUser(string objectId, string json)
        {
            string api = "/users/" + objectId;

            // Append the properties to be returned
            api += "?$select=displayName,id,identities,userType";

            // Extension attribute names from Globals.Extensions are added to the $select list
            // after a comma. Because the path now holds a query, CallGraphApi appends the version
            // with &.
            if (!string.IsNullOrEmpty(Globals.Extensions))
                api += "," + Globals.Extensions;

            return await CallGraphApi<string>(api, false, HttpMethod.Patch, json);
        }

        /// <summary>
        ///  Delete an existing user in the tnant
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public async Task<string> DeleteUser(string objectId)
        {

            string api = "/users/" + objectId;
            // Sends no body, since json is left null.
            return await CallGraphApi<string>(api, false, HttpMethod.Delete);
        }

        /// <summary>
        ///  Get attribute extensions in the tenant
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetExtensions(string appObjectId)
        {
            string api = $"/applications/{appObjectId}/extensionProperties";
            string json = await CallGraphApi<string>(api, false, HttpMethod.Get);
            // Parses the extension properties into resultado and returns the objectId of the first
            // entry that has one. Returns null when the body has no value array or no entry has an
            // objectId.
            var response = JsonConvert.DeserializeObject<resultado>(json);
            return response?.value?.FirstOrDefault(a => a.objectId is not null)?.objectId;
        }

        /// <summary>
        /// Queries the applications of the tenant.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public async Task<string> GetApplications(string query)
        {

            // The path keeps its trailing slash, and a non-empty query follows as ?query; an empty
            // query leaves "/applications/".
            string api = "/applications/" + (string.IsNullOrEmpty(query) ? "" : "?" + query);
            var response = await CallGraphApi<string>(api, false, HttpMethod.Get);
            return response;
        }

        #region Auxiliares
        /// <summary>
        /// Replaced on every WriteReportInfo call, with Number reset to zero, so each report starts
        /// from fresh options.
        /// </summary>
        WriteResultOptions _writeOptions;
        /// <summary>
        /// Запись данных во все необходимые файлы вывода
        /// </summary>
        /// <param name="data"></param>
        private void WriteReportInfo(params List<CountRetInfo>[] data)
        {
            // Merges at most the first two lists passed; any further arguments are ignored, and a
            // call with none writes nothing.
            List<CountRetInfo> lista = new List<CountRetInfo>();
            if (data.Length > 0)
                lista.AddRange(data[0]);
            if (data.Length > 1)
                lista.AddRange(data[1]);

            // Sorts by display name, then login1, then login2, so the report order does not depend
            // on the order Graph returned the records in.
            var list = lista
                .OrderBy(x => x.displayName)
                .ThenBy(x => x.login1)
                .ThenBy(x => x.login2)
                .ToList();

            _writeOptions = new WriteResultOptions(true);
            _writeOptions.Number = 0;
            // Each record is passed in sorted order to WriteResultConvert with the same options
            // object.
            foreach (var item in list)
                WriteResultConvert(item, _writeOptions);
        }
        #endregion Auxiliares
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace B2CGraphClientCore.Tests
{
    public class B2CGraphClientTests : IClassFixture<GraphStubFixture>
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own client,
        /// while all of them share the single fixture.
        /// </summary>
        readonly B2CGraphClient service = new B2CGraphClient();

        async Task<string> CreateSampleUser(string displayName)
        {
            var json = await service.CreateUser("{'displayName':'" + displayName + "','identities':[{'signInType':'emailAddress','issuer':'tenant.example','issuerAssignedId':'new@tenant.example'}],'extension_B2C_EXTENSIONS_APP_ID_rolTms':'21'}");
            // The id is the one the server assigned on creation, read from the JSON that
            // CreateUser returns.
            return (string)JObject.Parse(json)["id"];
        }

        /// <summary>
        /// The query string is passed to GetAllUsers unchanged, and the result is the number of
        /// elements in the JSON array it returns.
        /// </summary>
        async Task<int> CountUsers(string query = null) => JArray.Parse(await service.GetAllUsers(query)).Count;

        [Fact]
        public async Task SaveUsersReport_WritesNumberedRowsByDisplayName()
        {
            // A new GUID folder on each run keeps the report clear of files left by earlier runs.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "report.txt");

            await service.SaveUsersReport(path);
            // The report writer stays open in Globals.StreamWriter after SaveUsersReport. Closing
            // it flushes the rows before they are read, and setting it to null makes later
            // WriteResultConvert calls skip the file.
            Globals.StreamWriter.Close();
            Globals.StreamWriter = null;

            var rows = File.ReadAllLines(path).Select(line => line.Split('\t')).ToList();
            // Column 0 holds the running number from WriteResultOptions, so n rows must read 1
            // through n in order.
            Assert.Equal(Enumerable.Range(1, rows.Count).Select(n => n.ToString()), rows.Select(row => row[0]));
            Assert.Equal(rows.Select(row => row[1]).OrderBy(name => name), rows.Select(row => row[1]));
            // Skip(1) drops the number, leaving displayName, id, tenant, permisoCliente, rolTms,
            // menuTms, menuTms2, login1 and login2, so this user's tenant and permisoCliente come
            // out empty.
            Assert.Equal(new[] { "Juan Perez", "5c1f7a2e-8d3b-4e6f-9a10-2b3c4d5e6f70", "", "", "21", "ddd", "eee", "juan.perez@mail.example", "jperez" },
                rows.Single(row => row[1] == "Juan Perez").Skip(1));
            // Skip(8) leaves login1 and login2: this user has no login1 but does have login2.
            Assert.Equal(new[] { "", "mgarcia" }, rows.Single(row => row[1] == "Maria Garcia").Skip(8));
        }

        [Fact]
        public async Task GetUserByObjectId_ReturnsTheUser()
        {
            var info = (await service.GetUserByObjectId("USER_OBJECT_ID")).Single();

            Assert.Equal("Ana Torres", info.displayName);
            Assert.Equal("tenant1", info.tenant);
            Assert.Equal("aaa,bbb", info.menuTms);
            Assert.Equal("ana.torres@tenant.example", info.login1);
        }

        [Fact]
        public async Task GetAllUsers_ReturnsTheUsersTheQueryAsksFor()
        {
            // Earlier tests may already have added users to the shared stub, so the expected count
            // starts from this one.
            var before = await CountUsers();

            await CreateSampleUser("Counted User");

            var users = JsonConvert.DeserializeObject<List<CountRetInfo>>(await service.GetAllUsers(null));
            Assert.Equal(before + 1, users.Count);
            Assert.Equal("jperez", users.Single(user => user.displayName == "Juan Perez").login1);
            // With $top=1 the stub returns only its first page of one user.
            Assert.Equal(1, await CountUsers("$top=1"));
        }

        [Fact]
        public async Task CreateUser_HoldsTheUser()
        {
            var id = await CreateSampleUser("Created User");

            var info = (await service.GetUserByObjectId(id)).Single();
            Assert.Equal("Created User", info.displayName);
            Assert.Equal("21", info.rolTms);
            Assert.Equal("new@tenant.example", info.login1);
        }

        [Fact]
        public async Task CreateUserList_CreatesEveryUser()
        {
            var before = await CountUsers();

            var json = await service.CreateUserList(new[] { new { displayName = "First Listed" }, new { displayName = "Second Listed" } });

            // The returned JSON describes the last user created from the list.
            Assert.Equal("Second Listed", (string)JObject.Parse(json)["displayName"]);
            Assert.Equal(before + 2, await CountUsers());
        }

        [Fact]
        public async Task UpdateUser_ChangesTheUser()
        {
            var id = await CreateSampleUser("Old Name");

            await service.UpdateUser(id, "{'displayName':'New Name','extension_B2C_EXTENSIONS_APP_ID_menuTms2':'ggg'}");

            var info = (await service.GetUserByObjectId(id)).Single();
            Assert.Equal("New Name", info.displayName);
            Assert.Equal("ggg", info.menuTms2);
        }

        [Fact]
        public async Task DeleteUser_RemovesTheUser()
        {
            var id = await CreateSampleUser("Deleted User");

            await service.DeleteUser(id);

            // A user the tenant does not hold: the server's answer comes back in the exception
            var error = await Assert.ThrowsAsync<ApplicationException>(() => service.GetUserByObjectId(id));
            // The stub's 404 error code shows up in the exception message.
            Assert.Contains("Request_ResourceNotFound", error.Message);
        }

        [Fact]
        public async Task GetExtensions_ReturnsTheObjectId()
        {
            Assert.Equal("e0a1b2c3-d4e5-4f60-8172-93a4b5c6d7e8", await service.GetExtensions("EXTENSIONS_APP_OBJECT_ID"));
        }

        [Fact]
        public async Task GetApplications_ReturnsTheApplicationsTheQueryAsksFor()
        {
            // An empty query lists every application, in the order tenant.json holds them.
            var json = await service.GetApplications(string.Empty);

            Assert.Equal("b2c-extensions-app", (string)JObject.Parse(json)["value"][0]["displayName"]);
            Assert.Single(JObject.Parse(await service.GetApplications("$top=1"))["value"]);
        }
    }
}

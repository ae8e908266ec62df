// Local stand-in for Microsoft Graph and Azure AD's sign-in, for running B2CGraphClientCore here:
// not Microsoft's service. It holds a sample tenant (tenant.json) in memory and answers on https://localhost:5443.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;

var tenant = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "tenant.json")));
var users = (JArray)tenant["users"];
var applications = (JArray)tenant["applications"];
var tokens = new HashSet<string>();
var turn = new SemaphoreSlim(1);

var app = WebApplication.Create(args);

// One request at a time; Graph answers only to a token issued by the sign-in below
app.Use(async (context, next) =>
{
    await turn.WaitAsync();
    try
    {
        var bearer = context.Request.Headers.Authorization.ToString();
        if (context.Request.Path.Value.EndsWith("/oauth2/v2.0/token") || tokens.Contains(bearer.Replace("Bearer ", "")))
            await next(context);
        else
            await Json(Error("InvalidAuthenticationToken", "Access token is empty or not valid."), 401).ExecuteAsync(context);
    }
    finally
    {
        turn.Release();
    }
});

// Sign-in: every client that asks gets a new token
app.MapPost("/{tenant}/oauth2/v2.0/token", () =>
{
    var token = Guid.NewGuid().ToString("N");
    tokens.Add(token);
    return Json(new JObject { ["token_type"] = "Bearer", ["expires_in"] = 3599, ["access_token"] = token });
});

// $top: at most that many, as Graph's first page
app.MapGet("/{tenant}/users", ([FromQuery(Name = "$top")] int? top) => Json(new JObject { ["value"] = new JArray(users.Take(top ?? users.Count)) }));

app.MapGet("/{tenant}/users/{id}", (string id) => Find(users, id) is JObject user ? Json(user) : NotFound(id));

// Any JSON body is stored and answered with 201, whereas Graph rejects a new user that lacks
// required properties such as passwordProfile.
app.MapPost("/{tenant}/users", async (HttpRequest request) =>
{
    var user = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
    user["id"] = Guid.NewGuid().ToString();
    users.Add(user);
    return Json(user, 201);
});

app.MapMethods("/{tenant}/users/{id}", new[] { "PATCH" }, async (string id, HttpRequest request) =>
{
    if (Find(users, id) is not JObject user)
        return NotFound(id);
    user.Merge(JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync()), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
    return Results.NoContent();
});

app.MapDelete("/{tenant}/users/{id}", (string id) =>
{
    if (Find(users, id) is not JObject user)
        return NotFound(id);
    user.Remove();
    return Results.NoContent();
});

app.MapGet("/{tenant}/applications", ([FromQuery(Name = "$top")] int? top) =>
    Json(new JObject { ["value"] = new JArray(applications.Take(top ?? applications.Count).Select(a => new JObject(((JObject)a).Properties().Where(p => p.Name != "extensionProperties")))) }));

app.MapGet("/{tenant}/applications/{id}/extensionProperties", (string id) =>
    Find(applications, id) is JObject application ? Json(new JObject { ["value"] = application["extensionProperties"] }) : NotFound(id));

app.Run("https://localhost:5443");

JObject Find(JArray list, string id) => (JObject)list.FirstOrDefault(item => (string)item["id"] == id);

IResult Json(JObject body, int status = 200) => Results.Content(body.ToString(), "application/json", null, status);

JObject Error(string code, string message) => new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } };

IResult NotFound(string id) => Json(Error("Request_ResourceNotFound", $"Resource '{id}' does not exist or one of its queried reference-property objects are not present."), 404);

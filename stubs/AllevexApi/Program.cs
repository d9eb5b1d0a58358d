// Stand-in for the Allevex server: every endpoint the app calls, in memory, on 127.0.0.1:{Port}.
using System;
using System.IO;
using System.Text.Json;
using AllevexApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
var port = builder.Configuration.GetValue("Port", 5080);
var seedPath = builder.Configuration["Seed"];
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");

// As the app's Newtonsoft defaults: names as in the models, enums as numbers.
var json = new JsonSerializerOptions { PropertyNamingPolicy = null, PropertyNameCaseInsensitive = true };
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.PropertyNameCaseInsensitive = true;
});

var seed = string.IsNullOrEmpty(seedPath) ? null : JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), json);
var store = new Store($"http://127.0.0.1:{port}/web/", "https://allevex.page.link", seed);

var app = builder.Build();

// Failures answer {"error":"<message>"}, the shape the app's HttpService reads.
app.Use(async (context, next) =>
{
    try
    {
        await next();
    }
    catch (ApiError e)
    {
        await Results.Json(new { error = e.Message }, statusCode: e.Status).ExecuteAsync(context);
    }
    catch (FormatException e)
    {
        await Results.Json(new { error = e.Message }, statusCode: 400).ExecuteAsync(context);
    }
});

var api = app.MapGroup("/api");

api.MapGet("/DeviceGroup", (Guid? id, string groupCode, string referenceId) => store.FindGroup(id, groupCode, referenceId));
api.MapGet("/DeviceGroup/Name", (Guid groupId) => Results.Text(store.GroupName(groupId), "text/plain"));
api.MapGet("/DeviceGroup/validate/{code}", (string code) => store.CodeExists(code));

api.MapGet("/Device", (Guid fId) => store.Devices(fId));
api.MapPost("/Device", (CreateDeviceModel model) => store.CreateDevice(model));
api.MapPatch("/Device", (DeviceEditModel model) => store.EditDevice(model));
api.MapDelete("/Device", (Guid fId, Guid dId) =>
{
    store.DeleteDevice(fId, dId);
    return Results.Ok();
});
api.MapPost("/Device/picture", (PictureModel model) =>
{
    store.SavePicture(model);
    return Results.Ok();
});
api.MapGet("/Device/location", (Guid fId, Guid dId) => store.Locations(fId, dId));
api.MapGet("/Device/location/grouped", (Guid fId, Guid dId) => store.GroupedLocations(fId, dId));
api.MapPost("/Device/location", (DeviceLocationModel[] model) =>
{
    store.SaveLocations(model);
    return Results.Ok();
});

api.MapPost("/DeviceNotification/notify", (DeviceGroupNotificationModel model) =>
{
    store.Notify(model);
    return Results.Ok();
});
api.MapPost("/DeviceNotification/notifygroup", (Guid deviceId, string a) =>
{
    store.NotifyGroup(deviceId, a);
    return Results.Ok();
});
api.MapGet("/DeviceNotification/notifications", (Guid fId, Guid dId) => store.Notifications(fId, dId));

api.MapGet("/Place", (Guid fId) => store.Places(fId));
api.MapGet("/Place/{placeId}", (Guid placeId, Guid fId) => store.Place(placeId, fId));
api.MapPost("/Place", (PlaceModel model) => Results.Text(store.CreatePlace(model).ToString(), "text/plain"));
api.MapPut("/Place", (PlaceModel model) =>
{
    store.UpdatePlace(model);
    return Results.Ok();
});
api.MapDelete("/Place", (Guid pId, Guid fId) =>
{
    store.DeletePlace(pId, fId);
    return Results.Ok();
});

app.MapGet("/cdn/profile-pictures/{file}", (string file) =>
{
    const string suffix = "-100x100-resized.png";
    var picture = file.EndsWith(suffix) && Guid.TryParse(file[..^suffix.Length], out var deviceId) ? store.Picture(deviceId) : null;
    return picture == null ? Results.NotFound() : Results.Bytes(picture, "image/png");
});

app.MapPost("/auth/account", (AccountModel model) => Results.Text(store.CreateAccount(model), "text/plain"));

app.MapGet("/pay/product/Google", () => Results.Text(Store.ProductId, "text/plain"));
app.MapPost("/pay/payment/verify/google", (ReceiptModel model) => store.Verify(model));

app.MapGet("/web/terms", () => Results.Content("<html><body><h1>Terms of use</h1><p>Allevex shows your family where each member is.</p></body></html>", "text/html"));
app.MapGet("/web/policy", () => Results.Content("<html><body><h1>Privacy policy</h1><p>Locations are shared only with your family.</p></body></html>", "text/html"));

app.Run();

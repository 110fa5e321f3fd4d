// Part of the stand-in of the Velbedex server (stubs/VelbedexServer): start-up, options, bearer check, routes.
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using VelbedexServer;

/// <summary>
/// The one place where the stand-in is assembled. Program.cs runs it; tests call
/// <c>VelbedexServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" })</c>, then StartAsync, and
/// read the bound address from <see cref="BaseUrl"/> (or app.Urls).
/// </summary>
public static class VelbedexServerApp
{
    public const string DefaultUrl = "http://127.0.0.1:5080";
    public const string DefaultClientId = "velbedex-mobile-app";

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

        var urls = builder.Configuration["urls"];
        if (string.IsNullOrWhiteSpace(urls))
        {
            urls = DefaultUrl;
            builder.WebHost.UseUrls(urls);
        }
        foreach (var url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u) || !(u.Host is "127.0.0.1" or "localhost" or "[::1]"))
            {
                throw new InvalidOperationException($"The Velbedex stand-in binds to loopback only; refusing '{url}'.");
            }
        }

        var options = new StandInOptions
        {
            PasscodeEnforced = builder.Configuration.GetValue("PasscodeEnforced", false),
            ClientId = builder.Configuration["ClientId"] is { Length: > 0 } id ? id : DefaultClientId,
            SolutionValidityDays = builder.Configuration.GetValue("SolutionValidityDays", 180),
        };
        var store = new Store(options, Store.LoadUsers(Path.Combine(AppContext.BaseDirectory, "users.json")));
        builder.Services.AddSingleton(store);
        builder.Services.ConfigureHttpJsonOptions(o =>
        {
            o.SerializerOptions.PropertyNamingPolicy = null;
            o.SerializerOptions.DictionaryKeyPolicy = null;
            o.SerializerOptions.PropertyNameCaseInsensitive = true;
        });

        var app = builder.Build();
        store.BaseUrl = () => BaseUrl(app);

        // Every /api/v1 call except the e-mail login, and attachment downloads, need a live bearer token.
        app.Use(async (ctx, next) =>
        {
            var path = ctx.Request.Path;
            var isLogin = HttpMethods.IsPost(ctx.Request.Method)
                && string.Equals(path.Value?.TrimEnd('/'), "/api/v1/auth/login", StringComparison.OrdinalIgnoreCase);
            if ((path.StartsWithSegments("/api/v1") && !isLogin) || path.StartsWithSegments("/attachments"))
            {
                var grant = store.Authenticate(ctx.Request.Headers.Authorization.ToString());
                if (grant is null)
                {
                    ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    ctx.Response.Headers.WWWAuthenticate = "Bearer";
                    await ctx.Response.WriteAsJsonAsync(Store.ErrorBody("Unauthorized", "unauthorized"));
                    return;
                }
                ctx.Items[Store.GrantKey] = grant;
            }
            await next();
        });

        Accounts.Map(app, store);
        Questions.Map(app, store);
        Solutions.Map(app, store);
        Files.Map(app, store);
        Tags.Map(app, store);
        Notifications.Map(app, store);

        app.Lifetime.ApplicationStarted.Register(() =>
        {
            var text = new System.Text.StringBuilder()
                .AppendLine($"Velbedex stand-in listening on {BaseUrl(app)} (ClientId '{options.ClientId}', passcode_enforced {options.PasscodeEnforced.ToString().ToLowerInvariant()}).")
                .AppendLine($"QR texts (one-time codes; fresh ones from GET {BaseUrl(app)}/stand-in/qr/{{userId}}):");
            foreach (var user in store.Users)
            {
                text.AppendLine($"  {user.Id} {user.Username} <{user.Email}> password '{user.Password}':")
                    .AppendLine($"    {store.CreateQrText(user.Id)}");
            }
            Console.Write(text.ToString());
        });
        return app;
    }

    /// <summary>The server's own root address without a trailing slash (the bound one once started).</summary>
    public static string BaseUrl(WebApplication app)
    {
        var addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()?.Addresses;
        var chosen = addresses?.FirstOrDefault(a => a.Contains("127.0.0.1")) ?? addresses?.FirstOrDefault()
            ?? app.Urls.FirstOrDefault() ?? DefaultUrl;
        return chosen.TrimEnd('/');
    }

    /// <summary>Mints a fresh QR text (JSON) for a seed user, as GET /stand-in/qr/{userId} does.</summary>
    public static string CreateQrText(WebApplication app, int userId) =>
        app.Services.GetRequiredService<Store>().CreateQrText(userId)
        ?? throw new ArgumentException($"No seed user {userId}.", nameof(userId));
}

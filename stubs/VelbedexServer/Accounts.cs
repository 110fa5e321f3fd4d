// Part of the stand-in of the Velbedex server (stubs/VelbedexServer): sign-in, tokens, settings, users, devices.
using System.Text;
using System.Text.Json.Serialization;

namespace VelbedexServer;

internal sealed class LoginBody
{
    [JsonPropertyName("email")] public string? Email { get; set; }
    [JsonPropertyName("password")] public string? Password { get; set; }
    [JsonPropertyName("api_key")] public string? ApiKey { get; set; }
}

internal sealed class ClientBody
{
    [JsonPropertyName("identifier")] public string? Identifier { get; set; }
    [JsonPropertyName("type")] public string? Type { get; set; }
}

internal sealed class DeviceBody
{
    [JsonPropertyName("device_name")] public string? DeviceName { get; set; }
    [JsonPropertyName("model_name")] public string? ModelName { get; set; }
    [JsonPropertyName("model_identifier")] public string? ModelIdentifier { get; set; }
    [JsonPropertyName("device_type")] public string? DeviceType { get; set; }
}

internal static class Accounts
{
    public static void Map(WebApplication app, Store s)
    {
        // ---- stand-in helpers (not part of the product API) ----
        app.MapGet("/stand-in/qr/{userId:int}", (int userId) => QrResult(s, userId));

        // ---- #1 token endpoint (both grants) ----
        app.MapPost("/auth/oauth2/token", async (HttpContext ctx) =>
        {
            if (!ctx.Request.HasFormContentType) return OAuthError("invalid_request", "Form body expected.");
            var form = await ctx.Request.ReadFormAsync();
            string? F(string key) => form.TryGetValue(key, out var v) && !string.IsNullOrEmpty(v.ToString()) ? v.ToString() : null;
            return s.Run(() =>
            {
                if (F("client_id") != s.Options.ClientId) return OAuthError("invalid_client", "Unknown client_id.");
                switch (F("grant_type"))
                {
                    case "authorization_code":
                        if (F("code") is not { } code || !s.Codes.Remove(code, out var userId))
                            return OAuthError("invalid_grant", "Unknown or already used authorization code.");
                        var session = s.NewSession(userId, s.Options.ClientId);
                        var refresh = Store.NewSecret();
                        s.RefreshTokens[refresh] = new Grant(userId, session.Id, null);
                        return TokenReply(s.IssueAccessToken(userId, session.Id), refresh);
                    case "refresh_token":
                        if (F("refresh_token") is not { } rt || !s.RefreshTokens.TryGetValue(rt, out var grant))
                            return OAuthError("invalid_grant", "Unknown refresh token.");
                        // No rotation: the same refresh token stays valid.
                        return TokenReply(s.IssueAccessToken(grant.UserId, grant.SessionId), rt);
                    default:
                        return OAuthError("unsupported_grant_type", "grant_type must be authorization_code or refresh_token.");
                }
            });
        });

        // ---- #2 e-mail login: the token is both the bearer and the refresh token ----
        app.MapPost("/api/v1/auth/login", (LoginBody body) => s.Run(() =>
        {
            var user = s.Users.FirstOrDefault(u => !u.IsDeleted
                && string.Equals(u.Email, body.Email?.Trim(), StringComparison.OrdinalIgnoreCase) && u.Password == body.Password);
            // Never 401 here: the client would answer it with a token refresh.
            if (user is null) return Store.BadRequest("Wrong e-mail or password.");
            var session = s.NewSession(user.Id, null);
            var token = s.IssueAccessToken(user.Id, session.Id);
            s.RefreshTokens[token] = new Grant(user.Id, session.Id, null);
            return Results.Json(new Dictionary<string, object?> { ["token"] = token, ["expires_in"] = Store.AccessLifetimeSeconds });
        }));

        // ---- #7, #8 settings ----
        app.MapGet("/integration/mobile-app/settings", () =>
            Results.Json(new Dictionary<string, object?> { ["passcode_enforced"] = s.Options.PasscodeEnforced }));

        app.MapGet("/api/v1/settings", () => Results.Json(new Dictionary<string, object?>
        {
            ["question_title_max_length"] = Questions.TitleMaxLength,
            ["default_language"] = "en",
            ["available_content_languages"] = new[] { "en" },
            ["available_interface_languages"] = new[] { "en" },
            ["default_solution_validation_period"] = s.Options.SolutionValidityDays.ToString(),
            ["solution_validation_enabled"] = true,
            ["show_average_rating_to_user"] = true,
            ["hide_tags"] = false,
            ["auth_types"] = new[] { "simple" },
            ["default_auth_type"] = "simple",
            ["upload_file_types"] = new[] { "pdf", "png", "jpg", "jpeg", "gif", "txt", "docx", "xlsx" },
            ["user_score"] = new Dictionary<string, object?>
            {
                ["start"] = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc), ["frontend_enabled"] = false, ["enabled"] = false, ["max_level"] = 0,
            },
            ["layout_velbedex_branding_enabled"] = true,
        }));

        // ---- #3 push client, #6 heartbeat ----
        app.MapPost("/api/v1/clients", (HttpContext ctx, ClientBody body) => s.Run(() =>
        {
            if (string.IsNullOrWhiteSpace(body.Type)) return Store.BadRequest("type is required.");
            var me = Store.Me(ctx);
            var list = s.PushClients.TryGetValue(me, out var l) ? l : s.PushClients[me] = new();
            list.RemoveAll(c => c.Identifier == body.Identifier && c.Type == body.Type);
            list.Add((body.Identifier, body.Type));
            return Results.Json(new Dictionary<string, object?> { ["identifier"] = body.Identifier, ["type"] = body.Type, ["user"] = me.ToString() });
        }));

        app.MapPut("/api/v1/heartbeat", (HttpContext ctx) => s.Run(() =>
        {
            var now = Store.Now();
            s.Heartbeats[Store.Me(ctx)] = now;
            return Results.Json(new Dictionary<string, object?> { ["status"] = "ok", ["server_time"] = now });
        }));

        // ---- #9, #10 users ----
        app.MapGet("/api/v1/users/me", (HttpContext ctx) => s.Run(() => Results.Json(s.UserJson(s.UserOf(Store.Me(ctx))))));

        app.MapGet("/api/v1/users", (string? query, int? limit, int? offset, string? sort, bool? include_deleted) => s.Run(() =>
        {
            if (limit < 0 || offset < 0) return Store.BadRequest("limit and offset must not be negative.");
            if (sort is not (null or "" or "firstname" or "username")) return Store.BadRequest("sort must be firstname or username.");
            var q = query?.Trim() ?? "";
            var found = s.Users.Where(u => (include_deleted ?? false) || !u.IsDeleted)
                .Where(u => q.Length == 0 || u.Username.Contains(q, StringComparison.OrdinalIgnoreCase)
                    || u.Firstname.Contains(q, StringComparison.OrdinalIgnoreCase));
            var ordered = sort == "firstname"
                ? found.OrderBy(u => u.Firstname, StringComparer.OrdinalIgnoreCase).ThenBy(u => u.Username, StringComparer.OrdinalIgnoreCase)
                : found.OrderByDescending(u => q.Length > 0 && u.Username.StartsWith(q, StringComparison.OrdinalIgnoreCase))
                    .ThenBy(u => u.Username, StringComparer.OrdinalIgnoreCase);
            var all = ordered.ToList();
            return Results.Json(new Dictionary<string, object?>
            {
                ["total"] = all.Count,
                ["_links"] = new Dictionary<string, object?>(),
                ["items"] = all.Skip(offset ?? 0).Take(Math.Min(limit ?? 20, 100)).Select(s.UserJson).ToList(),
            });
        }));

        // ---- #4, #5 device registration on the OAuth session behind the bearer token ----
        app.MapGet("/api/v1/users/{userId:int}/oauth-clients/session", (HttpContext ctx, int userId) => s.Run(() =>
        {
            var grant = Store.CurrentGrant(ctx);
            if (userId != grant.UserId) return s.FindUser(userId) is null ? Store.NotFound() : Store.Forbidden("Not your session.");
            return Results.Json(SessionJson(s.Sessions[grant.SessionId]));
        }));

        app.MapPut("/api/v1/users/oauth-clients/{sessionId:int}/metadata", (HttpContext ctx, int sessionId, DeviceBody body) => s.Run(() =>
        {
            if (!s.Sessions.TryGetValue(sessionId, out var session) || session.UserId != Store.Me(ctx)) return Store.NotFound();
            session.DeviceName = body.DeviceName;
            session.ModelName = body.ModelName;
            session.ModelIdentifier = body.ModelIdentifier;
            session.DeviceType = body.DeviceType;
            session.Updated = Store.Now();
            return Results.Json(SessionJson(session));
        }));
    }

    private static IResult QrResult(Store s, int userId) =>
        s.CreateQrText(userId) is { } text ? Results.Text(text, "application/json", Encoding.UTF8) : Store.NotFound();

    private static IResult OAuthError(string error, string description) =>
        Results.Json(new Dictionary<string, object?> { ["error"] = error, ["error_description"] = description }, statusCode: 400);

    private static IResult TokenReply(string access, string refresh) => Results.Json(new Dictionary<string, object?>
    {
        ["access_token"] = access,
        ["refresh_token"] = refresh,
        ["expires_in"] = Store.AccessLifetimeSeconds,
        ["token_type"] = "bearer",
    });

    private static Dictionary<string, object?> SessionJson(Session x) => new()
    {
        ["id"] = x.Id,
        ["user_id"] = x.UserId,
        ["oauth_client_id"] = x.OauthClientId,
        ["device_name"] = x.DeviceName,
        ["model_name"] = x.ModelName,
        ["model_identifier"] = x.ModelIdentifier,
        ["device_type"] = x.DeviceType,
        ["created"] = x.Created,
        ["updated"] = x.Updated,
        ["revocation_date"] = null,
    };
}

// Part of the stand-in of the Velbedex server (stubs/VelbedexServer): in-memory state, JSON shapes, shared rules.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace VelbedexServer;

public sealed class StandInOptions
{
    public bool PasscodeEnforced { get; init; }
    public string ClientId { get; init; } = VelbedexServerApp.DefaultClientId;
    public int SolutionValidityDays { get; init; } = 180;
}

public sealed class User
{
    [JsonPropertyName("id")] public int Id { get; set; }
    [JsonPropertyName("username")] public string Username { get; set; } = "";
    [JsonPropertyName("firstname")] public string Firstname { get; set; } = "";
    [JsonPropertyName("position")] public string? Position { get; set; }
    [JsonPropertyName("email")] public string Email { get; set; } = "";
    [JsonPropertyName("password")] public string Password { get; set; } = "";
    [JsonPropertyName("image")] public string? Image { get; set; }
    [JsonPropertyName("is_deleted")] public bool IsDeleted { get; set; }
}

internal sealed record Grant(int UserId, int SessionId, DateTime? Expires);

internal sealed class Session
{
    public int Id, UserId;
    public string? OauthClientId, DeviceName, ModelName, ModelIdentifier, DeviceType;
    public DateTime Created, Updated;
}

internal sealed record TagRel(string Tag, bool IsAuto);

internal sealed class Question
{
    public int Id, AuthorId, ViewCount;
    public string Title = "", Slug = "", Description = "";
    public List<TagRel> Tags = new();
    public bool Published, Deleted;
    public DateTime Created, Updated, ContentUpdated, LastActivity;
    public DateTime? ValidationRequested;
    public HashSet<int> Followers = new(), Unfollowed = new(), ForwardedTo = new(), Mentioned = new();
    public Dictionary<int, DateTime> LastSeen = new();
}

internal sealed class Solution
{
    public int Id, QuestionId, AuthorId;
    public string Description = "";
    public bool Published, Deleted;
    public DateTime Created, Updated, ContentUpdated;
    public DateTime? PublishedAt, Expires;
    public Dictionary<int, int> Ratings = new();
    public HashSet<int> Mentioned = new();
}

internal sealed class Comment
{
    public int Id, AuthorId, QuestionId;
    public int? SolutionId;
    public string Description = "";
    public bool Deleted;
    public DateTime Created, Updated, ContentUpdated;
    public HashSet<int> Mentioned = new();
}

internal sealed class Attachment
{
    public int Id, OwnerId, QuestionId;
    public int? SolutionId;
    public string Name = "", MimeType = "", Hash = "";
    public byte[] Bytes = Array.Empty<byte>();
    public DateTime Created;
    public bool Deleted;
}

internal sealed class Notification
{
    public int Id, RecipientId;
    public string Type = "", Content = "", TargetType = "", Url = "";
    public string? Icon;
    public int? QuestionId, TargetId;
    public bool IsRead;
    public DateTime Created;
}

/// <summary>All state of the stand-in. Handlers take <see cref="Gate"/> for every read or change.</summary>
public sealed partial class Store
{
    internal const string GrantKey = "velbedex.grant";
    internal readonly object Gate = new();
    internal readonly StandInOptions Options;
    public IReadOnlyList<User> Users { get; }
    public Func<string> BaseUrl { get; set; } = () => VelbedexServerApp.DefaultUrl;

    internal readonly Dictionary<string, int> Codes = new();
    internal readonly Dictionary<string, Grant> AccessTokens = new(), RefreshTokens = new();
    internal readonly Dictionary<int, Session> Sessions = new();
    internal readonly Dictionary<int, Question> QuestionsById = new();
    internal readonly Dictionary<int, Solution> SolutionsById = new();
    internal readonly Dictionary<int, Comment> CommentsById = new();
    internal readonly Dictionary<int, Attachment> AttachmentsById = new();
    internal readonly List<Notification> NotificationList = new();
    internal readonly Dictionary<int, List<(string? Identifier, string Type)>> PushClients = new();
    internal readonly Dictionary<int, DateTime> Heartbeats = new();
    private int _nextId;

    public Store(StandInOptions options, IReadOnlyList<User> users)
    {
        Options = options;
        Users = users;
    }

    public static IReadOnlyList<User> LoadUsers(string path)
    {
        using var doc = JsonDocument.Parse(File.ReadAllText(path));
        var users = doc.RootElement.GetProperty("users").Deserialize<List<User>>()
            ?? throw new InvalidDataException($"{path} has no users.");
        if (users.Select(u => u.Id).Distinct().Count() != users.Count)
            throw new InvalidDataException($"{path} repeats a user id.");
        return users;
    }

    internal int NextId() => ++_nextId;
    internal static DateTime Now() => DateTime.UtcNow;
    internal static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

    internal User? FindUser(int id) => Users.FirstOrDefault(u => u.Id == id);
    internal User UserOf(int id) => FindUser(id) ?? throw new InvalidOperationException($"Unknown user {id}.");

    internal static Grant CurrentGrant(HttpContext ctx) => (Grant)ctx.Items[GrantKey]!;
    internal static int Me(HttpContext ctx) => CurrentGrant(ctx).UserId;

    /// <summary>Runs a handler body under the store lock.</summary>
    internal IResult Run(Func<IResult> body)
    {
        lock (Gate) return body();
    }

    // ---- sign-in ----

    public string? CreateQrText(int userId)
    {
        lock (Gate)
        {
            if (FindUser(userId) is null) return null;
            var code = NewSecret();
            Codes[code] = userId;
            return JsonSerializer.Serialize(new Dictionary<string, object?>
            {
                ["base_url"] = BaseUrl().TrimEnd('/'),
                ["one_time_token"] = NewSecret(),
                ["oauth_code"] = null,
                ["oauth"] = new Dictionary<string, string> { ["Android"] = code, ["IOS"] = code },
            });
        }
    }

    internal Grant? Authenticate(string header)
    {
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
        var token = header["Bearer ".Length..].Trim();
        lock (Gate)
        {
            if (!AccessTokens.TryGetValue(token, out var grant)) return null;
            if (grant.Expires is { } exp && exp <= Now())
            {
                AccessTokens.Remove(token);
                return null;
            }
            return grant;
        }
    }

    internal Session NewSession(int userId, string? oauthClientId)
    {
        var now = Now();
        var session = new Session { Id = NextId(), UserId = userId, OauthClientId = oauthClientId, Created = now, Updated = now };
        Sessions[session.Id] = session;
        return session;
    }

    internal const int AccessLifetimeSeconds = 3600;

    internal string IssueAccessToken(int userId, int sessionId)
    {
        var token = NewSecret();
        AccessTokens[token] = new Grant(userId, sessionId, Now().AddSeconds(AccessLifetimeSeconds));
        return token;
    }

    // ---- visibility and counts ----

    internal Question? VisibleQuestion(int id, int me) =>
        QuestionsById.TryGetValue(id, out var q) && !q.Deleted && (q.Published || q.AuthorId == me) ? q : null;

    internal Solution? VisibleSolution(int id, int me) =>
        SolutionsById.TryGetValue(id, out var s) && !s.Deleted && (s.Published || s.AuthorId == me)
        && VisibleQuestion(s.QuestionId, me) is not null ? s : null;

    internal Comment? VisibleComment(int id, int me)
    {
        if (!CommentsById.TryGetValue(id, out var c) || c.Deleted || VisibleQuestion(c.QuestionId, me) is null) return null;
        return c.SolutionId is { } sid && VisibleSolution(sid, me) is null ? null : c;
    }

    internal IEnumerable<Solution> PublishedSolutions(Question q) =>
        SolutionsById.Values.Where(s => s.QuestionId == q.Id && s.Published && !s.Deleted).OrderBy(s => s.Id);

    internal IEnumerable<Comment> CommentsOf(int questionId, int? solutionId) =>
        CommentsById.Values.Where(c => c.QuestionId == questionId && c.SolutionId == solutionId && !c.Deleted).OrderBy(c => c.Id);

    internal IEnumerable<Attachment> AttachmentsOf(int questionId, int? solutionId) =>
        AttachmentsById.Values.Where(a => a.QuestionId == questionId && a.SolutionId == solutionId && !a.Deleted).OrderBy(a => a.Id);

    /// <summary>Own actions count as having seen the question, so they never show up as updates to the actor.</summary>
    internal static void Touch(Question q, int actor, DateTime now)
    {
        q.LastActivity = now;
        q.LastSeen[actor] = now;
    }

    internal void AutoFollow(Question q, int userId)
    {
        if (!q.Unfollowed.Contains(userId)) q.Followers.Add(userId);
    }

    internal DateTime ValidUntil(DateTime from) => from.AddDays(Options.SolutionValidityDays);

    // ---- mentions ----

    [GeneratedRegex(@"\[~[^\]|]*\|id:(\d+)\]|href=[""']/user/(\d+)[""']")]
    private static partial Regex MentionRegex();

    [GeneratedRegex("<[^>]*>")]
    private static partial Regex TagRegex();

    internal HashSet<int> Mentions(string? text)
    {
        var ids = new HashSet<int>();
        if (text is null) return ids;
        foreach (Match m in MentionRegex().Matches(text))
        {
            var raw = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;
            if (int.TryParse(raw, out var id) && FindUser(id) is not null) ids.Add(id);
        }
        return ids;
    }

    /// <summary>Mentions not notified yet for this item; they are remembered so an edit only notifies new ones.</summary>
    internal static IEnumerable<int> NewMentions(HashSet<int> already, HashSet<int> now)
    {
        var fresh = now.Except(already).ToList();
        already.UnionWith(fresh);
        return fresh;
    }

    internal static string PlainText(string? html) => System.Net.WebUtility.HtmlDecode(TagRegex().Replace(html ?? "", " "));

    internal static string Markup(User u) => $"[~{u.Username}|id:{u.Id}]";

    // ---- notifications ----

    /// <summary>
    /// One notification per recipient for one event: the first (user, type) pair wins, the actor and
    /// unknown users are skipped.
    /// </summary>
    internal void Notify(int actor, IEnumerable<(int UserId, string Type)> recipients, Question q,
        string targetType, int targetId, Func<string, string> content)
    {
        var done = new HashSet<int> { actor };
        var actorUser = UserOf(actor);
        foreach (var (userId, type) in recipients)
        {
            if (!done.Add(userId) || FindUser(userId) is null) continue;
            var anchor = targetType == "question" ? "" : $"#{targetType}-{targetId}";
            NotificationList.Add(new Notification
            {
                Id = NextId(),
                RecipientId = userId,
                Type = type,
                Content = content(type),
                QuestionId = q.Id,
                TargetId = targetId,
                TargetType = targetType,
                Url = $"{BaseUrl().TrimEnd('/')}/questions/{q.Id}/{q.Slug}{anchor}",
                Icon = ImageUrl(actorUser),
                Created = Now(),
            });
        }
    }

    // ---- JSON shapes (names exactly as the client reads them) ----

    internal static object ErrorBody(string message, string code) => new { error = new { message, code } };

    internal static IResult Error(int status, string message, string code) => Results.Json(ErrorBody(message, code), statusCode: status);
    internal static IResult NotFound() => Error(404, "Not Found", "not_found");
    internal static IResult Forbidden(string message) => Error(403, message, "forbidden");
    internal static IResult BadRequest(string message) => Error(400, message, "bad_request");

    internal string? ImageUrl(User u) =>
        u.Image is null ? null : u.Image.StartsWith('/') ? BaseUrl().TrimEnd('/') + u.Image : u.Image;

    internal Dictionary<string, object?> UserJson(User u) => new()
    {
        ["id"] = u.Id,
        ["username"] = u.Username,
        ["firstname"] = u.Firstname,
        ["position"] = u.Position,
        ["email"] = u.Email,
        ["image"] = ImageUrl(u),
        ["is_deleted"] = u.IsDeleted,
    };

    internal static Dictionary<string, object?> AttachmentJson(Attachment a) => new()
    {
        ["id"] = a.Id,
        ["name"] = a.Name,
        ["size"] = a.Bytes.Length,
        ["hash"] = a.Hash,
        ["mime_type"] = a.MimeType,
        ["created"] = a.Created.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"),
    };

    internal Dictionary<string, object?> QuestionBaseJson(Question q, int me) => new()
    {
        ["id"] = q.Id,
        ["is_published"] = q.Published,
        ["title"] = q.Title,
        ["slug"] = q.Slug,
        ["description"] = q.Description,
        ["solution_count"] = PublishedSolutions(q).Count(),
        ["created"] = q.Created,
        ["updated"] = q.Updated,
        ["content_updated"] = q.ContentUpdated,
        ["last_activity"] = q.LastActivity,
        ["last_seen"] = q.LastSeen.TryGetValue(me, out var seen) ? seen : null,
        ["image"] = ImageUrl(UserOf(q.AuthorId)),
        ["view_count"] = q.ViewCount,
        ["language"] = "en",
        ["is_deleted"] = q.Deleted,
        ["tag_relations"] = q.Tags.Select(t => new Dictionary<string, object> { ["tag"] = t.Tag, ["is_auto"] = t.IsAuto }).ToList(),
    };

    internal Dictionary<string, object?> StreamItemJson(Question q, int me)
    {
        var json = QuestionBaseJson(q, me);
        var seen = q.LastSeen.TryGetValue(me, out var s) ? s : (DateTime?)null;
        json["is_following"] = q.Followers.Contains(me);
        json["has_read"] = seen is not null && seen >= q.LastActivity;
        json["has_updates"] = seen is not null && q.LastActivity > seen;
        // A string here (the client's stream model types it so): the attachment list as JSON text.
        json["attachments"] = JsonSerializer.Serialize(AttachmentsOf(q.Id, null).Select(AttachmentJson).ToList());
        return json;
    }

    internal Dictionary<string, object?> CommentJson(Comment c) => new()
    {
        ["id"] = c.Id,
        ["description"] = c.Description,
        ["created"] = c.Created,
        ["updated"] = c.Updated,
        ["content_updated"] = c.ContentUpdated,
        ["promotedSolution"] = null,
        ["user"] = UserJson(UserOf(c.AuthorId)),
    };

    internal static Dictionary<string, object?> CommentResponseJson(Comment c) => new()
    {
        ["id"] = c.Id,
        ["description"] = c.Description,
        ["created"] = c.Created,
        ["updated"] = c.Updated,
        ["contentUpdated"] = c.ContentUpdated,
        ["content_updated"] = c.ContentUpdated,
        ["question"] = c.QuestionId.ToString(),
        ["solution"] = c.SolutionId?.ToString(),
        ["user"] = c.AuthorId.ToString(),
    };

    internal static double? Average(Solution s) =>
        s.Ratings.Count == 0 ? null : Math.Round(s.Ratings.Values.Average(), 2);

    /// <summary>Fields common to both solution shapes; both spellings where the client's name is uncertain.</summary>
    private static Dictionary<string, object?> SolutionCommon(Solution s) => new()
    {
        ["id"] = s.Id,
        ["description"] = s.Description,
        ["created"] = s.Created,
        ["Created"] = s.Created,
        ["updated"] = s.Updated,
        ["Updated"] = s.Updated,
        ["content_updated"] = s.ContentUpdated,
        ["published"] = s.PublishedAt,
        ["expires"] = s.Expires,
        ["is_published"] = s.Published,
        ["IsPublished"] = s.Published,
        ["is_deleted"] = s.Deleted,
        ["IsDeleted"] = s.Deleted,
        ["rating"] = Average(s),
        ["rating_count"] = s.Ratings.Count,
    };

    /// <summary>Solution inside /complete: user object, attachment and comment arrays.</summary>
    internal Dictionary<string, object?> SolutionJson(Solution s)
    {
        var json = SolutionCommon(s);
        json["user"] = UserJson(UserOf(s.AuthorId));
        json["attachments"] = AttachmentsOf(s.QuestionId, s.Id).Select(AttachmentJson).ToList();
        json["comments"] = CommentsOf(s.QuestionId, s.Id).Select(CommentJson).ToList();
        return json;
    }

    /// <summary>SolutionResponseApiModel: user, question and comments are strings.</summary>
    internal Dictionary<string, object?> SolutionResponseJson(Solution s)
    {
        var json = SolutionCommon(s);
        var commentIds = CommentsOf(s.QuestionId, s.Id).Select(c => c.Id.ToString()).ToList();
        json["user"] = s.AuthorId.ToString();
        json["question"] = s.QuestionId.ToString();
        json["comments"] = commentIds.Count == 0 ? null : string.Join(",", commentIds);
        json["validityPeriod"] = Options.SolutionValidityDays;
        return json;
    }
}

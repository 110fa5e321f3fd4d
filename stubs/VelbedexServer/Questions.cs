// Part of the stand-in of the Velbedex server (stubs/VelbedexServer): stream, questions, follow, views, validation, forward, share.
using System.Text;
using System.Text.Json.Serialization;

namespace VelbedexServer;

internal sealed class TagBody
{
    [JsonPropertyName("tag")] public string? Tag { get; set; }
    [JsonPropertyName("is_auto")] public bool IsAuto { get; set; }
}

internal sealed class AskQuestionBody
{
    [JsonPropertyName("title")] public string? Title { get; set; }
    [JsonPropertyName("description")] public string? Description { get; set; }
    [JsonPropertyName("tag_relations")] public List<TagBody>? TagRelations { get; set; }
}

internal sealed class ForwardBody
{
    [JsonPropertyName("recipient")] public int? Recipient { get; set; }
    [JsonPropertyName("message")] public string? Message { get; set; }
}

internal sealed class ShareBody
{
    [JsonPropertyName("message")] public string? Message { get; set; }
    [JsonPropertyName("recipients")] public List<int>? Recipients { get; set; }
}

internal static class Questions
{
    public const int TitleMaxLength = 100;

    public static void Map(WebApplication app, Store s)
    {
        // ---- #11 stream ----
        app.MapGet("/api/v1/stream", (HttpContext ctx, int? offset, int? limit, string? filter, string? query) => s.Run(() =>
        {
            if (offset < 0 || limit < 0) return Store.BadRequest("offset and limit must not be negative.");
            var me = Store.Me(ctx);
            var kind = (filter ?? "").Trim().ToLowerInvariant() switch
            {
                "" => "all",
                "following" => "following",
                "my-questions" => "mine",
                "trending" => "trending",
                "unsolved" => "unsolved",
                _ => null,
            };
            if (kind is null) return Store.BadRequest("filter must be following, my-questions, trending or unsolved (or absent).");

            // Own drafts show up only under my-questions; everything else lists published questions.
            var items = s.QuestionsById.Values.Where(q => !q.Deleted && (q.Published || (kind == "mine" && q.AuthorId == me)));
            items = kind switch
            {
                "following" => items.Where(q => q.Followers.Contains(me)),
                "mine" => items.Where(q => q.AuthorId == me),
                "unsolved" => items.Where(q => !s.PublishedSolutions(q).Any()),
                "trending" => items.Where(q => q.LastActivity > Store.Now().AddDays(-30)),
                _ => items,
            };
            var words = (query ?? "").Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0)
            {
                items = items.Where(q =>
                {
                    var text = $"{q.Title} {Store.PlainText(q.Description)} {string.Join(" ", q.Tags.Select(t => t.Tag))}";
                    return words.All(w => text.Contains(w, StringComparison.OrdinalIgnoreCase));
                });
            }
            var ordered = kind == "trending"
                ? items.OrderByDescending(q => q.ViewCount + 3 * s.PublishedSolutions(q).Count()
                    + 2 * s.CommentsById.Values.Count(c => c.QuestionId == q.Id && !c.Deleted) + q.Followers.Count)
                    .ThenByDescending(q => q.LastActivity).ThenByDescending(q => q.Id)
                : items.OrderByDescending(q => q.LastActivity).ThenByDescending(q => q.Id);
            var all = ordered.ToList();
            var size = Math.Min(limit ?? 20, 100);
            // As for notifications, offset is a page index (the client's offline search pages the same way).
            return Results.Json(new Dictionary<string, object?>
            {
                ["total"] = all.Count,
                ["items"] = all.Skip((offset ?? 0) * size).Take(size).Select(q => s.StreamItemJson(q, me)).ToList(),
            });
        }));

        // ---- #12 complete ----
        app.MapGet("/api/v1/questions/{id:int}/complete", (HttpContext ctx, int id) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleQuestion(id, me) is not { } q) return Store.NotFound();
            var json = s.QuestionBaseJson(q, me);
            json["is_mine"] = q.AuthorId == me;
            json["comments"] = s.CommentsOf(q.Id, null).Select(s.CommentJson).ToList();
            json["solutions"] = s.PublishedSolutions(q).Select(s.SolutionJson).ToList();
            json["attachments"] = s.AttachmentsOf(q.Id, null).Select(Store.AttachmentJson).ToList();
            return Results.Json(json);
        }));

        // ---- #13-#16 create (draft), update, publish, delete ----
        app.MapPost("/api/v1/questions", (HttpContext ctx, AskQuestionBody body) => s.Run(() =>
        {
            if (Validate(body) is { } error) return Store.BadRequest(error);
            var me = Store.Me(ctx);
            var now = Store.Now();
            var q = new Question
            {
                Id = s.NextId(), AuthorId = me, Title = body.Title!.Trim(), Description = body.Description ?? "",
                Tags = CleanTags(body.TagRelations), Created = now, Updated = now, ContentUpdated = now,
            };
            q.Slug = Slug(q.Title);
            Store.Touch(q, me, now);
            q.Followers.Add(me);
            s.QuestionsById[q.Id] = q;
            return Results.Json(s.QuestionBaseJson(q, me), statusCode: 201);
        }));

        app.MapPut("/api/v1/questions/{id:int}", (HttpContext ctx, int id, AskQuestionBody body) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleQuestion(id, me) is not { } q) return Store.NotFound();
            if (q.AuthorId != me) return Store.Forbidden("Only the author may edit the question.");
            if (Validate(body) is { } error) return Store.BadRequest(error);
            var now = Store.Now();
            var tags = CleanTags(body.TagRelations);
            if (q.Title != body.Title!.Trim() || q.Description != (body.Description ?? "")
                || !q.Tags.Select(t => t.Tag).SequenceEqual(tags.Select(t => t.Tag)))
            {
                q.ContentUpdated = now;
            }
            q.Title = body.Title.Trim();
            q.Slug = Slug(q.Title);
            q.Description = body.Description ?? "";
            q.Tags = tags;
            q.Updated = now;
            Store.Touch(q, me, now);
            if (q.Published) NotifyMentions(s, q, me);
            return Results.Json(s.QuestionBaseJson(q, me));
        }));

        app.MapPut("/api/v1/questions/{id:int}/publish", (HttpContext ctx, int id) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleQuestion(id, me) is not { } q) return Store.NotFound();
            if (q.AuthorId != me) return Store.Forbidden("Only the author may publish the question.");
            if (!q.Published)
            {
                var now = Store.Now();
                q.Published = true;
                q.Updated = now;
                Store.Touch(q, me, now);
                NotifyMentions(s, q, me);
            }
            return Results.Json(s.QuestionBaseJson(q, me));
        }));

        app.MapDelete("/api/v1/questions/{id:int}", (HttpContext ctx, int id) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleQuestion(id, me) is not { } q) return Store.NotFound();
            if (q.AuthorId != me) return Store.Forbidden("Only the author may delete the question.");
            q.Deleted = true;
            q.Updated = Store.Now();
            return Results.Json(new Dictionary<string, object?> { ["id"] = q.Id, ["is_deleted"] = true });
        }));

        // ---- #17, #18 follow ----
        app.MapGet("/api/v1/questions/{id:int}/follow", (HttpContext ctx, int id) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            return s.VisibleQuestion(id, me) is { } q ? Results.Json(FollowJson(q, me)) : Store.NotFound();
        }));

        app.MapPut("/api/v1/questions/{id:int}/follow", (HttpContext ctx, int id) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleQuestion(id, me) is not { } q) return Store.NotFound();
            if (q.Followers.Remove(me)) q.Unfollowed.Add(me);
            else
            {
                q.Followers.Add(me);
                q.Unfollowed.Remove(me);
            }
            return Results.Json(FollowJson(q, me));
        }));

        // ---- #19 view ----
        app.MapPost("/api/v1/questions/{id:int}/view", (HttpContext ctx, int id) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleQuestion(id, me) is not { } q) return Store.NotFound();
            q.ViewCount++;
            q.LastSeen[me] = Store.Now();
            return Results.Json(new Dictionary<string, object?> { ["view_count"] = q.ViewCount, ["last_seen"] = q.LastSeen[me] });
        }));

        // ---- #20, #21 request validation (by question id) ----
        app.MapPut("/api/v1/questions/{id:int}/request-validation", (HttpContext ctx, int id) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleQuestion(id, me) is not { Published: true } q) return Store.NotFound();
            var now = Store.Now();
            q.ValidationRequested = now;
            foreach (var sol in s.PublishedSolutions(q).Where(x => x.Expires is { } e && e < now))
            {
                s.Notify(me, new[] { (sol.AuthorId, "validation_request") }, q, "solution", sol.Id,
                    _ => $"{Store.Markup(s.UserOf(me))} asks you to confirm your solution to \"{q.Title}\"");
            }
            return Results.Json(new Dictionary<string, object?> { ["last_requested"] = q.ValidationRequested });
        }));

        app.MapGet("/api/v1/questions/{id:int}/request-validation", (HttpContext ctx, int id) => s.Run(() =>
            s.VisibleQuestion(id, Store.Me(ctx)) is { } q
                ? Results.Json(new Dictionary<string, object?> { ["last_requested"] = q.ValidationRequested })
                : Store.NotFound()));

        // ---- #22 forward (recommend an expert): 200 first time, 403 for a repeat ----
        app.MapPost("/api/v1/questions/{id:int}/forward", (HttpContext ctx, int id, ForwardBody body) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleQuestion(id, me) is not { Published: true } q) return Store.NotFound();
            if (body.Recipient is not { } to || s.FindUser(to) is not { IsDeleted: false }) return Store.BadRequest("Unknown recipient.");
            if (to == me) return Store.BadRequest("You cannot recommend yourself.");
            if (!q.ForwardedTo.Add(to)) return Store.Error(403, "This expert has already been recommended for the question.", "already_forwarded");
            s.Notify(me, new[] { (to, "question_forwarded") }, q, "question", q.Id,
                _ => $"{Store.Markup(s.UserOf(me))} thinks you can answer \"{q.Title}\"" + Suffix(body.Message));
            return Results.Json(new Dictionary<string, object?> { ["question"] = q.Id.ToString(), ["recipient"] = to.ToString() }, statusCode: 200);
        }));

        // ---- #23 share ----
        app.MapPost("/api/v1/questions/{id:int}/share", (HttpContext ctx, int id, ShareBody body) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleQuestion(id, me) is not { Published: true } q) return Store.NotFound();
            if (CheckRecipients(s, body) is { } error) return Store.BadRequest(error);
            s.Notify(me, body.Recipients!.Select(r => (r, "share_question")), q, "question", q.Id,
                _ => $"{Store.Markup(s.UserOf(me))} shared \"{q.Title}\" with you" + Suffix(body.Message));
            return Results.Json(new Dictionary<string, object?> { ["shared"] = body.Recipients!.Distinct().Count() });
        }));
    }

    internal static string? CheckRecipients(Store s, ShareBody body)
    {
        if (body.Recipients is not { Count: > 0 }) return "recipients must list at least one user id.";
        var unknown = body.Recipients.Where(r => s.FindUser(r) is not { IsDeleted: false }).ToList();
        return unknown.Count > 0 ? $"Unknown recipients: {string.Join(", ", unknown)}." : null;
    }

    internal static string Suffix(string? message) => string.IsNullOrWhiteSpace(message) ? "" : $": {message.Trim()}";

    private static void NotifyMentions(Store s, Question q, int me)
    {
        var mentioned = Store.NewMentions(q.Mentioned, s.Mentions($"{q.Title} {q.Description}"));
        s.Notify(me, mentioned.Select(u => (u, "mention_in_question")), q, "question", q.Id,
            _ => $"{Store.Markup(s.UserOf(me))} mentioned you in \"{q.Title}\"");
    }

    private static Dictionary<string, object?> FollowJson(Question q, int me) => new()
    {
        ["is_following"] = q.Followers.Contains(me),
        ["has_unfollowed"] = q.Unfollowed.Contains(me),
        ["question"] = q.Id.ToString(),
        ["user"] = me.ToString(),
    };

    private static string? Validate(AskQuestionBody body)
    {
        var title = body.Title?.Trim() ?? "";
        if (title.Length == 0) return "title is required.";
        if (title.Length > TitleMaxLength) return $"title must be at most {TitleMaxLength} characters.";
        return null;
    }

    private static List<TagRel> CleanTags(List<TagBody>? tags) =>
        (tags ?? new()).Where(t => !string.IsNullOrWhiteSpace(t.Tag))
            .Select(t => new TagRel(t.Tag!.Trim().ToLowerInvariant(), t.IsAuto))
            .DistinctBy(t => t.Tag).ToList();

    private static string Slug(string title)
    {
        var sb = new StringBuilder();
        foreach (var ch in title.ToLowerInvariant())
        {
            if (char.IsLetterOrDigit(ch)) sb.Append(ch);
            else if (sb.Length > 0 && sb[^1] != '-') sb.Append('-');
        }
        return sb.ToString().Trim('-') is { Length: > 0 } slug ? slug : "question";
    }
}

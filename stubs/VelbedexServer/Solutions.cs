// Part of the stand-in of the Velbedex server (stubs/VelbedexServer): solutions, ratings, comments.
using System.Text.Json.Serialization;

namespace VelbedexServer;

internal sealed class TextBody
{
    [JsonPropertyName("description")] public string? Description { get; set; }
}

internal sealed class RatingBody
{
    [JsonPropertyName("rating")] public int? Rating { get; set; }
}

internal static class Solutions
{
    public static void Map(WebApplication app, Store s)
    {
        // ---- #24-#28 solutions: create (draft), publish, get, update, delete ----
        app.MapPost("/api/v1/questions/{qid:int}/solutions", (HttpContext ctx, int qid, TextBody body) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleQuestion(qid, me) is not { } q) return Store.NotFound();
            if (!q.Published) return Store.BadRequest("The question is not published.");
            if (string.IsNullOrWhiteSpace(body.Description)) return Store.BadRequest("description is required.");
            var now = Store.Now();
            var sol = new Solution
            {
                Id = s.NextId(), QuestionId = q.Id, AuthorId = me, Description = body.Description,
                Created = now, Updated = now, ContentUpdated = now,
            };
            s.SolutionsById[sol.Id] = sol;
            return Results.Json(s.SolutionResponseJson(sol), statusCode: 201);
        }));

        app.MapPut("/api/v1/solutions/{id:int}/publish", (HttpContext ctx, int id) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleSolution(id, me) is not { } sol) return Store.NotFound();
            if (sol.AuthorId != me) return Store.Forbidden("Only the author may publish the solution.");
            if (!sol.Published)
            {
                var now = Store.Now();
                var q = s.QuestionsById[sol.QuestionId];
                sol.Published = true;
                sol.PublishedAt = now;
                sol.Updated = now;
                sol.Expires = s.ValidUntil(now);
                Store.Touch(q, me, now);
                s.AutoFollow(q, me);
                var mentioned = Store.NewMentions(sol.Mentioned, s.Mentions(sol.Description));
                var recipients = new[] { (q.AuthorId, "new_solution_to_your_question") }
                    .Concat(mentioned.Select(u => (u, "mention_in_solution")))
                    .Concat(q.Followers.Select(u => (u, "new_solution")));
                s.Notify(me, recipients, q, "solution", sol.Id, type => type == "mention_in_solution"
                    ? $"{Store.Markup(s.UserOf(me))} mentioned you in a solution to \"{q.Title}\""
                    : $"{Store.Markup(s.UserOf(me))} posted a solution to \"{q.Title}\"");
            }
            return Results.Json(s.SolutionResponseJson(sol));
        }));

        app.MapGet("/api/v1/solutions/{id:int}", (HttpContext ctx, int id) => s.Run(() =>
            s.VisibleSolution(id, Store.Me(ctx)) is { } sol ? Results.Json(s.SolutionResponseJson(sol)) : Store.NotFound()));

        app.MapPut("/api/v1/solutions/{id:int}", (HttpContext ctx, int id, TextBody body) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleSolution(id, me) is not { } sol) return Store.NotFound();
            if (sol.AuthorId != me) return Store.Forbidden("Only the author may edit the solution.");
            if (string.IsNullOrWhiteSpace(body.Description)) return Store.BadRequest("description is required.");
            var now = Store.Now();
            if (sol.Description != body.Description) sol.ContentUpdated = now;
            sol.Description = body.Description;
            sol.Updated = now;
            if (sol.Published)
            {
                // An update (also the "confirm" of an expired solution) renews its validity.
                sol.Expires = s.ValidUntil(now);
                var q = s.QuestionsById[sol.QuestionId];
                Store.Touch(q, me, now);
                var mentioned = Store.NewMentions(sol.Mentioned, s.Mentions(sol.Description));
                s.Notify(me, mentioned.Select(u => (u, "mention_in_solution")), q, "solution", sol.Id,
                    _ => $"{Store.Markup(s.UserOf(me))} mentioned you in a solution to \"{q.Title}\"");
            }
            return Results.Json(s.SolutionResponseJson(sol));
        }));

        app.MapDelete("/api/v1/solutions/{id:int}", (HttpContext ctx, int id) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleSolution(id, me) is not { } sol) return Store.NotFound();
            if (sol.AuthorId != me) return Store.Forbidden("Only the author may delete the solution.");
            sol.Deleted = true;
            sol.Updated = Store.Now();
            return Results.Json(new Dictionary<string, object?> { ["id"] = sol.Id, ["is_deleted"] = true });
        }));

        // ---- #29, #30 rating: one per user per solution ----
        app.MapGet("/api/v1/solutions/{id:int}/rating", (HttpContext ctx, int id) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            return s.VisibleSolution(id, me) is { } sol ? Results.Json(RatingJson(sol, me)) : Store.NotFound();
        }));

        app.MapPut("/api/v1/solutions/{id:int}/rating", (HttpContext ctx, int id, RatingBody body) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleSolution(id, me) is not { Published: true } sol) return Store.NotFound();
            if (sol.AuthorId == me) return Store.Forbidden("You cannot rate your own solution.");
            if (body.Rating is not { } stars || stars < 1 || stars > 5) return Store.BadRequest("rating must be 1 to 5.");
            var first = sol.Ratings.TryAdd(me, stars);
            sol.Ratings[me] = stars; // a re-rate replaces the earlier rating; only the first one notifies
            if (first)
            {
                var q = s.QuestionsById[sol.QuestionId];
                s.Notify(me, new[] { (sol.AuthorId, "solution_rated") }, q, "solution", sol.Id,
                    _ => $"{Store.Markup(s.UserOf(me))} rated your solution to \"{q.Title}\" with {stars} of 5");
            }
            return Results.Json(RatingJson(sol, me));
        }));

        // ---- #31 share a solution ----
        app.MapPost("/api/v1/solutions/{id:int}/share", (HttpContext ctx, int id, ShareBody body) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleSolution(id, me) is not { Published: true } sol) return Store.NotFound();
            if (Questions.CheckRecipients(s, body) is { } error) return Store.BadRequest(error);
            var q = s.QuestionsById[sol.QuestionId];
            s.Notify(me, body.Recipients!.Select(r => (r, "share_solution")), q, "solution", sol.Id,
                _ => $"{Store.Markup(s.UserOf(me))} shared a solution to \"{q.Title}\" with you" + Questions.Suffix(body.Message));
            return Results.Json(new Dictionary<string, object?> { ["shared"] = body.Recipients!.Distinct().Count() });
        }));

        // ---- #32-#35 comments ----
        app.MapPost("/api/v1/questions/{id:int}/comments", (HttpContext ctx, int id, TextBody body) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleQuestion(id, me) is not { Published: true } q) return Store.NotFound();
            return AddComment(s, me, q, null, body);
        }));

        app.MapPost("/api/v1/solutions/{id:int}/comments", (HttpContext ctx, int id, TextBody body) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleSolution(id, me) is not { Published: true } sol) return Store.NotFound();
            return AddComment(s, me, s.QuestionsById[sol.QuestionId], sol, body);
        }));

        app.MapPut("/api/v1/comments/{id:int}", (HttpContext ctx, int id, TextBody body) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleComment(id, me) is not { } c) return Store.NotFound();
            if (c.AuthorId != me) return Store.Forbidden("Only the author may edit the comment.");
            if (string.IsNullOrWhiteSpace(body.Description)) return Store.BadRequest("description is required.");
            var now = Store.Now();
            if (c.Description != body.Description) c.ContentUpdated = now;
            c.Description = body.Description;
            c.Updated = now;
            var q = s.QuestionsById[c.QuestionId];
            Store.Touch(q, me, now);
            var mentioned = Store.NewMentions(c.Mentioned, s.Mentions(c.Description));
            s.Notify(me, mentioned.Select(u => (u, "mention_in_comment")), q, "comment", c.Id,
                _ => $"{Store.Markup(s.UserOf(me))} mentioned you in a comment on \"{q.Title}\"");
            return Results.Json(Store.CommentResponseJson(c));
        }));

        app.MapDelete("/api/v1/comments/{id:int}", (HttpContext ctx, int id) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (s.VisibleComment(id, me) is not { } c) return Store.NotFound();
            if (c.AuthorId != me) return Store.Forbidden("Only the author may delete the comment.");
            c.Deleted = true;
            c.Updated = Store.Now();
            return Results.Json(new Dictionary<string, object?> { ["id"] = c.Id, ["is_deleted"] = true });
        }));
    }

    private static IResult AddComment(Store s, int me, Question q, Solution? sol, TextBody body)
    {
        if (string.IsNullOrWhiteSpace(body.Description)) return Store.BadRequest("description is required.");
        var now = Store.Now();
        var c = new Comment
        {
            Id = s.NextId(), AuthorId = me, QuestionId = q.Id, SolutionId = sol?.Id, Description = body.Description,
            Created = now, Updated = now, ContentUpdated = now,
        };
        s.CommentsById[c.Id] = c;
        Store.Touch(q, me, now);
        s.AutoFollow(q, me);
        var mentioned = Store.NewMentions(c.Mentioned, s.Mentions(c.Description)).ToList();
        var direct = sol is null ? (q.AuthorId, "new_comment_to_your_question") : (sol.AuthorId, "new_comment_to_your_solution");
        var recipients = new[] { direct }
            .Concat(mentioned.Select(u => (u, "mention_in_comment")))
            .Concat(q.Followers.Select(u => (u, sol is null ? "new_comment_to_question" : "new_comment_to_solution")));
        s.Notify(me, recipients, q, "comment", c.Id, type => type == "mention_in_comment"
            ? $"{Store.Markup(s.UserOf(me))} mentioned you in a comment on \"{q.Title}\""
            : $"{Store.Markup(s.UserOf(me))} commented on \"{q.Title}\"");
        return Results.Json(Store.CommentResponseJson(c), statusCode: 201);
    }

    private static Dictionary<string, object?> RatingJson(Solution sol, int me) => new()
    {
        ["solution"] = sol.Id.ToString(),
        ["rating"] = sol.Ratings.TryGetValue(me, out var mine) ? mine : null,
        ["total"] = sol.Ratings.Count,
        ["average"] = Store.Average(sol) ?? 0.0,
        ["details"] = Enumerable.Range(1, 5).ToDictionary(n => n.ToString(), n => sol.Ratings.Values.Count(v => v == n)),
    };
}

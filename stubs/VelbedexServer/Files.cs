// Part of the stand-in of the Velbedex server (stubs/VelbedexServer): attachments (upload, download by hash, delete), kept in memory.
using Microsoft.AspNetCore.StaticFiles;

namespace VelbedexServer;

internal static class Files
{
    public const long MaxBytes = 26_214_400; // the client's own limit, 25 MiB
    private static readonly FileExtensionContentTypeProvider MimeTypes = new();

    public static void Map(WebApplication app, Store s)
    {
        // #36, #37: multipart, one part named "file" per request.
        app.MapPost("/api/v1/questions/{id:int}/attachments", (HttpContext ctx, int id) => Upload(ctx, s, id, null));
        app.MapPost("/api/v1/solutions/{id:int}/attachments", (HttpContext ctx, int id) => Upload(ctx, s, null, id));

        // #38 at the root, by hash; raw bytes. The client sends its bearer token (checked in App.cs).
        app.MapGet("/attachments/{hash}", (string hash) => s.Run(() =>
        {
            var a = s.AttachmentsById.Values.FirstOrDefault(x => x.Hash == hash && !x.Deleted);
            return a is null ? Store.NotFound() : Results.File(a.Bytes, a.MimeType, a.Name);
        }));

        // #39 by id under /api/v1.
        app.MapDelete("/api/v1/attachments/{id:int}", (HttpContext ctx, int id) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            if (!s.AttachmentsById.TryGetValue(id, out var a) || a.Deleted || s.VisibleQuestion(a.QuestionId, me) is null) return Store.NotFound();
            if (a.OwnerId != me) return Store.Forbidden("Only the uploader may delete the attachment.");
            a.Deleted = true;
            return Results.Json(new Dictionary<string, object?> { ["id"] = a.Id, ["is_deleted"] = true });
        }));
    }

    private static async Task<IResult> Upload(HttpContext ctx, Store s, int? questionId, int? solutionId)
    {
        if (!ctx.Request.HasFormContentType) return Store.BadRequest("multipart/form-data expected.");
        IFormCollection form;
        try
        {
            form = await ctx.Request.ReadFormAsync();
        }
        catch (Exception e) when (e is InvalidDataException or IOException or BadHttpRequestException)
        {
            return Store.BadRequest($"Unreadable multipart body: {e.Message}");
        }
        if (form.Files.GetFile("file") is not { } file) return Store.BadRequest("A part named \"file\" is required.");
        var name = Path.GetFileName(file.FileName?.Trim().Trim('"') ?? "");
        if (name.Length == 0) return Store.BadRequest("The file part needs a filename.");
        if (file.Length > MaxBytes) return Store.Error(413, "The file is larger than 25 MiB.", "too_large");
        using var buffer = new MemoryStream();
        await file.CopyToAsync(buffer);

        return s.Run(() =>
        {
            var me = Store.Me(ctx);
            int qid;
            if (solutionId is { } sid)
            {
                if (s.VisibleSolution(sid, me) is not { } sol) return Store.NotFound();
                if (sol.AuthorId != me) return Store.Forbidden("Only the author may attach files to the solution.");
                qid = sol.QuestionId;
            }
            else
            {
                if (s.VisibleQuestion(questionId!.Value, me) is not { } q) return Store.NotFound();
                if (q.AuthorId != me) return Store.Forbidden("Only the author may attach files to the question.");
                qid = q.Id;
            }
            var a = new Attachment
            {
                Id = s.NextId(), OwnerId = me, QuestionId = qid, SolutionId = solutionId, Name = name,
                MimeType = MimeTypes.TryGetContentType(name, out var mime) ? mime : "application/octet-stream",
                Hash = Store.NewSecret(), Bytes = buffer.ToArray(), Created = Store.Now(),
            };
            s.AttachmentsById[a.Id] = a;
            return Results.Json(Store.AttachmentJson(a), statusCode: 201);
        });
    }
}

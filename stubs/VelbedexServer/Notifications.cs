// Part of the stand-in of the Velbedex server (stubs/VelbedexServer): notification count, list, mark all read.
namespace VelbedexServer;

internal static class Notifications
{
    public static void Map(WebApplication app, Store s)
    {
        // #42 unread count under the key "notifications" (NotificationsCountModel).
        app.MapGet("/api/v1/notifications/count", (HttpContext ctx) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            return Results.Json(new Dictionary<string, object?> { ["notifications"] = s.NotificationList.Count(n => n.RecipientId == me && !n.IsRead) });
        }));

        // #43 newest first; offset is a PAGE index (skip offset * limit); ignore_read=true lists unread only.
        app.MapGet("/api/v1/notifications", (HttpContext ctx, bool? ignore_read, int? offset, int? limit) => s.Run(() =>
        {
            if (offset < 0 || limit < 0) return Store.BadRequest("offset and limit must not be negative.");
            var me = Store.Me(ctx);
            var size = Math.Min(limit ?? 20, 100);
            var all = s.NotificationList.Where(n => n.RecipientId == me && (ignore_read != true || !n.IsRead))
                .OrderByDescending(n => n.Created).ThenByDescending(n => n.Id).ToList();
            return Results.Json(new Dictionary<string, object?>
            {
                ["total"] = all.Count,
                ["items"] = all.Skip((offset ?? 0) * size).Take(size).Select(n => new Dictionary<string, object?>
                {
                    ["id"] = n.Id,
                    ["type"] = n.Type,
                    ["content"] = n.Content,
                    ["url"] = n.Url,
                    ["icon"] = n.Icon,
                    ["is_read"] = n.IsRead,
                    ["created"] = n.Created,
                    ["question_id"] = n.QuestionId,
                    ["target_id"] = n.TargetId,
                    ["target_type"] = n.TargetType,
                }).ToList(),
            });
        }));

        // #44 mark all read.
        app.MapPut("/api/v1/notifications", (HttpContext ctx) => s.Run(() =>
        {
            var me = Store.Me(ctx);
            var marked = 0;
            foreach (var n in s.NotificationList.Where(n => n.RecipientId == me && !n.IsRead))
            {
                n.IsRead = true;
                marked++;
            }
            return Results.Json(new Dictionary<string, object?> { ["marked_read"] = marked, ["notifications"] = 0 });
        }));
    }
}

// Part of the stand-in of the Velbedex server (stubs/VelbedexServer): tag autocomplete and suggestions over the tags in use.
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace VelbedexServer;

internal sealed class SuggestBody
{
    [JsonPropertyName("title")] public string? Title { get; set; }
    [JsonPropertyName("description")] public string? Description { get; set; }
    [JsonPropertyName("excluded_tags")] public List<string>? ExcludedTags { get; set; }
    [JsonPropertyName("limit")] public int? Limit { get; set; }
}

internal static class Tags
{
    public static void Map(WebApplication app, Store s)
    {
        // #41 autocomplete: prefix matches first, then substring matches; most used first.
        app.MapGet("/api/v1/search/tags", (int? limit, int? offset, string? query) => s.Run(() =>
        {
            if (limit < 0 || offset < 0) return Store.BadRequest("limit and offset must not be negative.");
            var q = query?.Trim().ToLowerInvariant() ?? "";
            var found = InUse(s).Where(t => t.Key.Contains(q))
                .OrderByDescending(t => t.Key.StartsWith(q)).ThenByDescending(t => t.Value).ThenBy(t => t.Key, StringComparer.Ordinal)
                .Select(t => t.Key).ToList();
            return Reply(found.Skip(offset ?? 0).Take(limit ?? 10).ToList(), found.Count);
        }));

        // #40 suggestions: tags in use that occur as words in the title or description.
        app.MapPost("/api/v1/search/tags/suggestions", (SuggestBody body) => s.Run(() =>
        {
            var limit = body.Limit ?? 10;
            if (limit <= 0) return Reply(new List<string>(), 0);
            var text = $"{body.Title} {Store.PlainText(body.Description)}";
            var excluded = new HashSet<string>((body.ExcludedTags ?? new()).Select(t => t.Trim().ToLowerInvariant()));
            var found = InUse(s).Where(t => !excluded.Contains(t.Key)
                    && Regex.IsMatch(text, $@"(?<![\p{{L}}\p{{N}}]){Regex.Escape(t.Key)}(?![\p{{L}}\p{{N}}])", RegexOptions.IgnoreCase))
                .OrderByDescending(t => t.Value).ThenBy(t => t.Key, StringComparer.Ordinal)
                .Select(t => t.Key).Take(limit).ToList();
            return Reply(found, found.Count);
        }));
    }

    /// <summary>Tag → number of published, undeleted questions using it.</summary>
    private static Dictionary<string, int> InUse(Store s) =>
        s.QuestionsById.Values.Where(q => q.Published && !q.Deleted).SelectMany(q => q.Tags.Select(t => t.Tag))
            .GroupBy(t => t).ToDictionary(g => g.Key, g => g.Count());

    private static IResult Reply(List<string> items, int total) =>
        Results.Json(new Dictionary<string, object?> { ["items"] = items, ["total"] = total });
}

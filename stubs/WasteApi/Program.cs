// Stand-in for the customer's web API server that the app talks to (address directory, tour
// schedules, waste types, app updates, news feed). Every answer is computed from one data file:
// data.json beside the program, or the file named by `--data <path>` or WASTEAPI_DATA.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null)
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
// The app reads the answers with the property names as written (PascalCase).
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

var dataPath = builder.Configuration["data"] ?? Environment.GetEnvironmentVariable("WASTEAPI_DATA")
    ?? Path.Combine(AppContext.BaseDirectory, "data.json");
var readOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
// Read on every request, so a changed file answers at once.
Data Load() => JsonSerializer.Deserialize<Data>(File.ReadAllText(dataPath), readOptions);

// The path from a town down to the node with this id, or null when no node has it.
List<Node> Find(IEnumerable<Node> nodes, int id)
{
    foreach (var node in nodes ?? Enumerable.Empty<Node>())
    {
        var path = node.Id == id ? new List<Node>() : Find(node.Children, id);
        if (path == null) continue;
        path.Insert(0, node);
        return path;
    }
    return null;
}

// A JSON number, or null for an unknown id (Results.Json writes nothing for null).
IResult NewId(int? id) => Results.Text(id?.ToString() ?? "null", "application/json");

object Icons(Data data, IEnumerable<int> ids, int size) => data.WasteTypes.Where(w => ids.Contains(w.Id))
    .Select(w => new { WasteTypeID = w.Id, w.Name, Icon = Convert.ToBase64String(Png.Plain(size, w.Color)) }).ToList();

var api = app.MapGroup("/api");
var v2 = api.MapGroup("/v2.0");

api.MapGet("/App/CheckUpdate/{version}/{platform}", (string version, string platform) =>
{
    var release = Load().App.GetValueOrDefault(platform);
    var newer = release != null && (!Version.TryParse(version, out var current) || Version.Parse(release.Version) > current);
    return Results.Json(newer ? release.Download : "");
});

v2.MapGet("/AddressDirectory/{id:int}/Children", (int id, string keyword, int? skip, int? take) =>
{
    var data = Load();
    var path = id == 0 ? null : Find(data.Towns, id);
    if (id != 0 && path == null) return Results.NotFound();
    return Results.Json((id == 0 ? data.Towns : path.Last().Children ?? new List<Node>())
        .Where(c => string.IsNullOrEmpty(keyword) || c.Name.Contains(keyword, StringComparison.OrdinalIgnoreCase))
        .Skip(skip ?? 0).Take(take ?? int.MaxValue)
        .Select(c => new { c.Id, c.Name, IsLast = c.Children == null || c.Children.Count == 0 }));
});

v2.MapGet("/AddressDirectory/{id:int}/NewID", (int id) =>
{
    var node = Find(Load().Towns, id)?.Last();
    return NewId(node == null ? null : node.NewId ?? node.Id);
});

v2.MapGet("/AddressDirectory/{id:int}/TourSchedule", (int id, int? iconSize) =>
{
    var data = Load();
    var path = Find(data.Towns, id);
    if (path == null) return Results.NotFound();
    // Per waste type, the rules of the nearest node on the way up to the town apply.
    var tours = path.AsEnumerable().Reverse()
        .SelectMany((n, depth) => data.Tours.Where(t => t.Nodes.Contains(n.Id)).Select(t => (Tour: t, Depth: depth)))
        .GroupBy(x => x.Tour.WasteType)
        .SelectMany(g => g.Where(x => x.Depth == g.Min(y => y.Depth)).Select(x => x.Tour)).ToList();
    var today = DateTime.Today;
    var from = new DateTime(today.Year, 1, 1);
    var to = new DateTime(today.Year + 1, 12, 31);
    var events = tours.SelectMany(t =>
    {
        var step = 7 * t.Weeks;
        // The first day of the rule on or after the first of January of this year.
        var first = t.Start < from ? t.Start.AddDays(((from - t.Start).Days + step - 1) / step * step) : t.Start;
        return Enumerable.Range(0, int.MaxValue).Select(i => first.AddDays(i * step)).TakeWhile(d => d <= to)
            .Select(d => (Date: d, t.WasteType, t.Detail));
    }).DistinctBy(e => (e.Date, e.WasteType)).ToList();
    var wasteTypeIds = tours.Select(t => t.WasteType).Distinct().ToList();
    var newYearFrom = DateTime.ParseExact(today.Year + "-" + data.NewYearAvailableFrom, "yyyy-MM-dd", CultureInfo.InvariantCulture);
    return Results.Json(new
    {
        AddressDirectoryNodeId = id,
        IsNewYearAvailable = today >= newYearFrom,
        WasteTypes = Icons(data, wasteTypeIds, iconSize ?? 32),
        Notes = data.Notes.Where(n => wasteTypeIds.Contains(n.WasteType)).Select(n => new { WasteTypeID = n.WasteType, n.Detail }),
        EventDays = events.GroupBy(e => e.Date).OrderBy(g => g.Key).Select(g => new
        {
            Date = g.Key,
            Events = g.OrderBy(e => e.WasteType).Select(e => new { WasteTypeID = e.WasteType, e.Detail })
        })
    });
});

v2.MapGet("/WasteTypes", (int? iconSize) =>
{
    var data = Load();
    return Results.Json(Icons(data, data.WasteTypes.Select(w => w.Id), iconSize ?? 32));
});

v2.MapGet("/WasteTypes/{id:int}/NewID", (int id) =>
{
    var wasteType = Load().WasteTypes.FirstOrDefault(w => w.Id == id);
    return NewId(wasteType == null ? null : wasteType.NewId ?? wasteType.Id);
});

api.MapGet("/News/Feed", () =>
{
    var feed = Load().Feed;
    var rss = new XElement("rss", new XAttribute("version", "2.0"), new XElement("channel",
        new XElement("title", feed.Title), new XElement("link", feed.Link), new XElement("description", feed.Description),
        feed.Items.Select(i => new XElement("item", new XElement("title", i.Title), new XElement("description", i.Description),
            new XElement("link", i.Link), new XElement("pubDate", i.PubDate.ToUniversalTime().ToString("r", CultureInfo.InvariantCulture))))));
    return Results.Text(rss.ToString(), "application/rss+xml", Encoding.UTF8);
});

app.Run();

record Node(int Id, string Name, int? NewId, List<Node> Children);
record WasteTypeData(int Id, string Name, string Color, int? NewId);
record Tour(int WasteType, DateTime Start, int Weeks, int[] Nodes, string Detail);
record Note(int WasteType, string Detail);
record Release(string Version, string Download);
record FeedItem(string Title, string Description, string Link, DateTime PubDate);
record Feed(string Title, string Link, string Description, List<FeedItem> Items);
record Data(string NewYearAvailableFrom, Dictionary<string, Release> App, List<WasteTypeData> WasteTypes,
    List<Note> Notes, List<Tour> Tours, List<Node> Towns, Feed Feed);

/// <summary>
/// A minimal PNG encoder for single-colour placeholder icons.
/// </summary>
static class Png
{
    static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
    {
        var c = (uint)n;
        for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        return c;
    }).ToArray();

    /// <summary>
    /// An RGB image of size x size pixels filled with the colour "#rrggbb".
    /// </summary>
    public static byte[] Plain(int size, string color)
    {
        var rgb = Convert.FromHexString(color.TrimStart('#'));
        var pixels = new MemoryStream();
        using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal))
        {
            var row = new byte[1 + 3 * size]; // filter type 0, then the pixels
            for (var x = 0; x < size; x++) rgb.CopyTo(row, 1 + 3 * x);
            for (var y = 0; y < size; y++) zlib.Write(row);
        }
        var header = new byte[13];
        WriteUInt32(header, 0, (uint)size);
        WriteUInt32(header, 4, (uint)size);
        header[8] = 8; // bit depth
        header[9] = 2; // colour type RGB
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        WriteChunk(png, "IHDR", header);
        WriteChunk(png, "IDAT", pixels.ToArray());
        WriteChunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void WriteChunk(Stream stream, string type, byte[] data)
    {
        var chunk = new byte[12 + data.Length];
        WriteUInt32(chunk, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type).CopyTo(chunk, 4);
        data.CopyTo(chunk, 8);
        var crc = 0xFFFFFFFFu;
        for (var i = 4; i < 8 + data.Length; i++) crc = CrcTable[(crc ^ chunk[i]) & 0xFF] ^ (crc >> 8);
        WriteUInt32(chunk, 8 + data.Length, crc ^ 0xFFFFFFFFu);
        stream.Write(chunk);
    }

    static void WriteUInt32(byte[] buffer, int offset, uint value)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }
}

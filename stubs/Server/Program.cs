// Stand-in for the app's web backend: uploads kept in a folder (DATA_DIR, else a temp folder), records, counts, the
// block-map API (API_KEY from the environment) and the link service, in memory. Each answer is computed from what was stored.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace BackendStandIn;

public static class Backend
{
    public static void Main(string[] args) => Create(args).Run();

    public class Record
    {
        public string item_name { get; set; } = "";
        public string item_category { get; set; } = "";
        public string item_owner { get; set; } = "";
        public string user_uid { get; set; } = "";
        public string email { get; set; } = "";
        public int pay { get; set; }
        public string preitem_url { get; set; } = "";
        public int coordinate_x { get; set; }
        public int coordinate_y { get; set; }
        public int coordinate_z { get; set; }
        public string img_url { get; set; } = "";
        public string item_url { get; set; } = "";
        public string date { get; set; } = "";
    }

    public static WebApplication Create(string[] args, string dataDir = null, string apiKey = null)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        dataDir ??= Environment.GetEnvironmentVariable("DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "backend-standin-" + Environment.ProcessId);
        apiKey ??= Environment.GetEnvironmentVariable("API_KEY");
        var records = new ConcurrentDictionary<(int, int), Record>();
        var metaBlocks = new ConcurrentDictionary<int, JsonObject>();
        int nextId = 0;
        string Today() => DateTime.Now.ToString("yyyy-MM-dd");

        app.MapPost("/upload.php", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var file = form.Files["myImage"] ?? form.Files["myXml"];
            if (file == null) return Results.BadRequest("no file");
            var name = Path.GetFileName(file.FileName);
            var folder = Path.Combine(dataDir, file.Name == "myImage" ? "images" : "xml");
            Directory.CreateDirectory(folder);
            await using (var stream = File.Create(Path.Combine(folder, name))) await file.CopyToAsync(stream);
            return Results.Text("uploaded " + name);
        });
        app.MapGet("/images/{name}", (string name) => Stored("images", name));
        app.MapGet("/xml/{name}", (string name) => Stored("xml", name));
        IResult Stored(string folder, string name)
        {
            var path = Path.Combine(dataDir, folder, Path.GetFileName(name));
            return File.Exists(path) ? Results.File(path, folder == "xml" ? "text/xml" : "image/png") : Results.NotFound();
        }

        app.MapPost("/insert.php", async (HttpRequest request) =>
        {
            var record = RecordOf(await request.ReadFormAsync());
            record.date = Today();
            return records.TryAdd((record.coordinate_x, record.coordinate_z), record)
                ? Results.Text("inserted") : Results.Conflict("the cell is taken");
        });
        app.MapPost("/update.php", async (HttpRequest request) =>
        {
            var record = RecordOf(await request.ReadFormAsync());
            var key = (record.coordinate_x, record.coordinate_z);
            if (!records.TryGetValue(key, out var old)) return Results.NotFound("no record at that cell");
            record.date = old.date;
            records[key] = record;
            return Results.Text("updated");
        });
        app.MapGet("/getdatas.php", (int wx, int wz) => Results.Json(new
        {
            datas = records.Values.Where(r => Math.Abs(r.coordinate_x - wx) <= 1 && Math.Abs(r.coordinate_z - wz) <= 1)
                .OrderBy(r => r.coordinate_x).ThenBy(r => r.coordinate_z).ToList()
        }));
        app.MapGet("/getcount.php", (string email) =>
            Results.Text(records.Values.Count(r => r.email == email && r.date == Today()).ToString()));
        // The site's sign-in: it knows no paid members, so every login is answered as unpaid.
        app.MapPost("/login.php", () => Results.Json(new { pay = 0, preitem_url = "" }));

        app.MapPost("/api/savedbdata", async (HttpRequest request) =>
        {
            var body = await JsonNode.ParseAsync(request.Body) as JsonObject;
            if (string.IsNullOrEmpty(apiKey) || body?["apiKey"]?.GetValue<string>() != apiKey) return Results.Unauthorized();
            if (body["metaBlock"] is not JsonObject metaBlock) return Results.BadRequest("no metaBlock");
            int id = Interlocked.Increment(ref nextId);
            metaBlock["data_id"] = id;
            metaBlocks[id] = (JsonObject)metaBlock.DeepClone();
            return Results.Json(new { data_id = id });
        });
        app.MapPost("/api/geturls", async (HttpRequest request) =>
        {
            var itemUrl = (await request.ReadFormAsync())["itemUrl"].ToString();
            var found = metaBlocks.Values.FirstOrDefault(m => !string.IsNullOrEmpty(itemUrl) && m["item_url"]?.GetValue<string>() == itemUrl);
            if (found == null) return Results.Json(new { item_url = "" });
            var links = found["item_buy_url"] as JsonObject;
            return Results.Json(new
            {
                item_id = found["data_id"]?.GetValue<int>() ?? 0,
                buy_url = links?["buy_url"]?.GetValue<string>() ?? "",
                item_url = itemUrl,
                pre_id = links?["pre_id"]?.GetValue<int>() ?? 0,
                pre_url = links?["pre_url"]?.GetValue<string>() ?? "",
            });
        });
        return app;
    }

    static Record RecordOf(IFormCollection form)
    {
        var record = new Record();
        foreach (var p in typeof(Record).GetProperties())
        {
            if (!form.TryGetValue(p.Name, out var value)) continue;
            p.SetValue(record, p.PropertyType == typeof(int) ? (int.TryParse(value, out var n) ? n : 0) : value.ToString());
        }
        return record;
    }
}

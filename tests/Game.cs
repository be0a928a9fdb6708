/*
 * Sets up one run of the game. It makes fresh temp folders for persistent data, project data and
 * storage, and points environment variables at them and at a local backend. It copies the
 * repository's Resources, captures the console into a buffer, then builds the scene and runs it
 * until the database reference exists. Tests drive it with Run, Frames and Until and find objects
 * with Obj, Get and Block.
 */
using System.Net;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The Player's scene with its own data folders, the backend stand-in, and the console captured.</summary>
public sealed class Game : IDisposable
{
    /// <summary>
    /// Static and shared by every Game, so the backend starts once per test process.
    /// </summary>
    static string backend;
    public readonly string Data = Temp(), Project = Temp();
    readonly StringWriter output = new();
    readonly TextWriter console = Console.Out;

    public Game()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Data);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Project);
        Environment.SetEnvironmentVariable("FIREBASE_STORAGE_DIR", Temp());
        Environment.SetEnvironmentVariable("WEB_STANDIN", Backend());
        // Copies Resources from the first folder above the test binaries that holds src.
        Copy(Path.Combine(Root(), "Resources"), Path.Combine(Project, "Resources"));
        // From here on, console output collects in Output for checks on popups and warnings.
        Console.SetOut(output);
        Scene.Build();
        // Two frames plus the wait let start-up finish before a test acts.
        Frames(2);
        Until(() => FirebaseManager.FS.DBreference != null);
    }

    public static string Temp() => Directory.CreateTempSubdirectory("blocks-test").FullName;
    static string Root()
    {
        var d = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(d.FullName, "src"))) d = d.Parent;
        return d.FullName;
    }
    static void Copy(string from, string to)
    {
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var dest = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(f, dest);
        }
    }

    /// <summary>Starts the backend stand-in once, on a free loopback port.</summary>
    public static string Backend()
    {
        if (backend != null) return backend;
        var app = BackendStandIn.Backend.Create(new string[0], Temp(), "YOUR_API_KEY");
        // Port 0 lets the OS pick a free port. The address actually bound is read back from the
        // server.
        app.Urls.Add("http://127.0.0.1:0");
        app.StartAsync().GetAwaiter().GetResult();
        return backend = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
    }

    public string Output => output.ToString();
    public void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
    /// <summary>
    /// Each command returns how many frames it needs, and those frames run before the next command.
    /// </summary>
    public void Run(params string[] lines) { foreach (var line in lines) Frames(Commands.Execute(line)); }
    public bool Until(Func<bool> condition, float seconds = 10) => Engine.RunUntil(condition, seconds);
    /// <summary>
    /// The fallback searches all loaded objects, including inactive ones that GameObject.Find
    /// skips.
    /// </summary>
    public static GameObject Obj(string name) => Commands.Find(name) ?? Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == name);
    public static T Get<T>(string name) where T : Component => Obj(name).GetComponent<T>();
    public static T One<T>() where T : UnityEngine.Object => Resources.FindObjectsOfTypeAll<T>().First();

    /// <summary>The screen point where the main camera sees a world point, as "mouse X Y".</summary>
    public static string MouseAt(Vector3 world)
    {
        var cam = Camera.main.transform;
        var p = Quaternion.Inverse(cam.rotation) * (world - cam.position);
        // tan 30° is half of a 60° vertical field of view, and x is also divided by the aspect
        // ratio. A point straight ahead gives x = y = 0, the screen centre. A point with p.x / p.z
        // equal to tan × aspect gives x = 1, the right edge.
        float tan = MathF.Tan(30 * Mathf.Deg2Rad), x = p.x / p.z / (tan * Screen.width / Screen.height), y = p.y / p.z / tan;
        // Invariant formatting keeps a dot as the decimal point whatever the culture.
        return FormattableString.Invariant($"mouse {(x + 1) / 2 * Screen.width} {(y + 1) / 2 * Screen.height}");
    }

    public static Transform Block(int i) => GameObject.Find("Blocks").transform.GetChild(i);

    public void Dispose() => Console.SetOut(console);
}

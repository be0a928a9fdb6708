// Stand-in for the Firebase SDK (App, Auth, Realtime Database, Storage), in memory for the process; Storage copies files
// between file:// paths and a storage folder (FIREBASE_STORAGE_DIR, else a temp folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public class FirebaseException : Exception
    {
        public int ErrorCode { get; }
        public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
    }

    public sealed class FirebaseApp
    {
        /// <summary>
        /// Always reports Available at once with no check; on Android the Firebase SDK checks
        /// Google Play services and may try to fix them first.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Auth
{
    public enum AuthError { None = 0, InvalidEmail = 11, WrongPassword = 12, UserNotFound = 14, EmailAlreadyInUse = 8, WeakPassword = 23, MissingPassword = 35, MissingEmail = 37 }

    public sealed class UserProfile
    {
        public string DisplayName { get; set; }
    }

    public sealed class FirebaseUser
    {
        internal string password;
        public string Email { get; internal set; }
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; } = "";
        public Task UpdateUserProfileAsync(UserProfile profile)
        {
            if (profile.DisplayName != null) DisplayName = profile.DisplayName;
            return Task.CompletedTask;
        }
    }

    public sealed class AuthResult
    {
        public FirebaseUser User { get; internal set; }
    }

    public sealed class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new();
        readonly Dictionary<string, FirebaseUser> users = new(StringComparer.OrdinalIgnoreCase);

        static Task<AuthResult> Fail(AuthError error, string message) => Task.FromException<AuthResult>(new FirebaseException((int)error, message));
        static bool ValidEmail(string email) => System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public Task<AuthResult> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            lock (users)
            {
                if (string.IsNullOrEmpty(email)) return Fail(AuthError.MissingEmail, "An email address must be provided.");
                if (string.IsNullOrEmpty(password)) return Fail(AuthError.MissingPassword, "A password must be provided.");
                if (!ValidEmail(email)) return Fail(AuthError.InvalidEmail, "The email address is badly formatted.");
                if (!users.TryGetValue(email, out var user)) return Fail(AuthError.UserNotFound, "There is no user record corresponding to this identifier.");
                if (user.password != password) return Fail(AuthError.WrongPassword, "The password is invalid.");
                return Task.FromResult(new AuthResult { User = user });
            }
        }

        public Task<AuthResult> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            lock (users)
            {
                if (string.IsNullOrEmpty(email)) return Fail(AuthError.MissingEmail, "An email address must be provided.");
                if (string.IsNullOrEmpty(password)) return Fail(AuthError.MissingPassword, "A password must be provided.");
                if (!ValidEmail(email)) return Fail(AuthError.InvalidEmail, "The email address is badly formatted.");
                if (password.Length < 6) return Fail(AuthError.WeakPassword, "The password must be 6 characters long or more.");
                if (users.ContainsKey(email)) return Fail(AuthError.EmailAlreadyInUse, "The email address is already in use by another account.");
                var user = new FirebaseUser { Email = email, password = password, UserId = Guid.NewGuid().ToString("N").Substring(0, 28) };
                users[email] = user;
                return Task.FromResult(new AuthResult { User = user });
            }
        }

        /// <summary>
        /// Does nothing in this stub, and there is no CurrentUser to clear; Firebase's SignOut
        /// signs the current user out.
        /// </summary>
        public void SignOut() { }
    }
}

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new();
        internal readonly JsonObject root = new();
        public DatabaseReference RootReference => new(this, new string[0]);
    }

    public class Query
    {
        protected readonly FirebaseDatabase db;
        protected readonly string[] path;
        protected readonly string orderBy;
        internal Query(FirebaseDatabase db, string[] path, string orderBy = null) { this.db = db; this.path = path; this.orderBy = orderBy; }

        public Task<DataSnapshot> GetValueAsync()
        {
            lock (db) return Task.FromResult(new DataSnapshot(path.LastOrDefault(), Node()?.DeepClone(), orderBy));
        }

        internal JsonNode Node()
        {
            JsonNode node = db.root;
            foreach (var key in path) node = (node as JsonObject)?[key];
            return node;
        }
    }

    public sealed class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase db, string[] path) : base(db, path) { }

        public DatabaseReference Child(string pathString) =>
            new(db, path.Concat(pathString.Split('/', StringSplitOptions.RemoveEmptyEntries)).ToArray());
        public Query OrderByChild(string childPath) => new(db, path, childPath);

        public Task SetValueAsync(object value) => Set(value == null ? null : JsonNode.Parse(System.Text.Json.JsonSerializer.Serialize(value)));
        public Task SetRawJsonValueAsync(string json) => Set(JsonNode.Parse(json));

        Task Set(JsonNode value)
        {
            lock (db)
            {
                if (path.Length == 0) return Task.FromException(new InvalidOperationException("cannot replace the root"));
                JsonObject parent = db.root;
                foreach (var key in path.Take(path.Length - 1))
                {
                    if (parent[key] is not JsonObject next) parent[key] = next = new JsonObject();
                    parent = next;
                }
                if (value == null || (value is JsonObject o && o.Count == 0)) parent.Remove(path.Last());
                else parent[path.Last()] = value;
                return Task.CompletedTask;
            }
        }
    }

    public sealed class DataSnapshot
    {
        readonly JsonNode node;
        readonly string orderBy;
        internal DataSnapshot(string key, JsonNode node, string orderBy = null) { Key = key; this.node = node; this.orderBy = orderBy; }

        public string Key { get; }

        /// <summary>A leaf's value (long, double, bool or string), a dictionary for an object, null where nothing is stored.</summary>
        public object Value => Convert(node);

        static object Convert(JsonNode n) => n switch
        {
            null => null,
            JsonObject o => o.ToDictionary(p => p.Key, p => Convert(p.Value)),
            JsonArray a => a.Select(Convert).ToList(),
            JsonValue v when v.TryGetValue<long>(out var l) => l,
            JsonValue v when v.TryGetValue<double>(out var d) => d == Math.Floor(d) && Math.Abs(d) < 1e15 ? (long)d : d,
            JsonValue v when v.TryGetValue<bool>(out var b) => b,
            JsonValue v => v.ToString(),
            _ => n.ToJsonString(),
        };

        public DataSnapshot Child(string path)
        {
            JsonNode n = node;
            foreach (var key in path.Split('/', StringSplitOptions.RemoveEmptyEntries)) n = (n as JsonObject)?[key];
            // Key here is the whole path passed in, so Child("a/b") has Key "a/b"; in Firebase a
            // snapshot's key is the last segment, "b".
            return new DataSnapshot(path, n);
        }

        /// <summary>In key order, or by the ordered child's value (missing first, then numbers, then strings), as Firebase orders them.</summary>
        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                if (node is not JsonObject o) return Enumerable.Empty<DataSnapshot>();
                // Keys sort in plain ordinal order, so "10" comes before "9"; Firebase puts keys
                // that parse as 32-bit integers first, in numeric order.
                var kids = o.Select(p => new DataSnapshot(p.Key, p.Value)).OrderBy(s => s.Key, StringComparer.Ordinal).ToList();
                if (orderBy == null) return kids;
                // Booleans rank between missing values and numbers as in Firebase, but false and
                // true tie here and keep key order, whereas Firebase puts false before true.
                return kids.OrderBy(s => Rank(s.Child(orderBy).Value)).ThenBy(s => s.Child(orderBy).Value is long or double ? System.Convert.ToDouble(s.Child(orderBy).Value) : 0)
                    .ThenBy(s => s.Child(orderBy).Value as string, StringComparer.Ordinal).ToList();
            }
        }
        static int Rank(object v) => v switch { null => 0, bool => 1, long or double => 2, string => 3, _ => 4 };
    }
}

namespace Firebase.Storage
{
    public sealed class FirebaseStorage
    {
        public static FirebaseStorage DefaultInstance { get; } = new();
        internal string Folder => Environment.GetEnvironmentVariable("FIREBASE_STORAGE_DIR") ?? Path.Combine(Path.GetTempPath(), "firebase-storage");
        public StorageReference RootReference => new(this, "");
    }

    public sealed class StorageReference
    {
        readonly FirebaseStorage storage;
        public string Path { get; }
        internal StorageReference(FirebaseStorage storage, string path) { this.storage = storage; Path = path; }

        public StorageReference Child(string path) => new(storage, (Path + "/" + path).Trim('/').Replace("//", "/"));
        string Stored => System.IO.Path.Combine(storage.Folder, Path);
        static string Local(string url) => url.StartsWith("file://") ? url.Substring("file://".Length) : url;

        public Task PutFileAsync(string filePath) => Task.Run(() =>
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Stored));
            File.Copy(Local(filePath), Stored, true);
        });

        public Task GetFileAsync(string destinationFilePath) => Task.Run(() =>
        {
            var dest = Local(destinationFilePath);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(dest));
            // A stored file that is not there faults with FileNotFoundException here, not the
            // StorageException that Firebase Storage gives for an object not found.
            File.Copy(Stored, dest, true);
        });
    }
}

// Stand-in for the TorsaNix account service (the platform's sign-in and account web service cannot be had here): keeps accounts, game data, features and newsletters on this machine and answers the client's REST routes from them. It grants no paid feature: only a test's own call (GivePaidFeatureForTest) does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TorsaNix.Network
{
	/// <summary>
	/// An in-process account service. The endpoints of TorsaNix.Network.RestApi send their requests here
	/// (method, path with query, JSON body, bearer token) and get a status code and a JSON text back.
	/// Its address is a setting (TORSANIX_ACCOUNT_URL, default http://127.0.0.1:8791); the data lives in
	/// memory and, when TORSANIX_ACCOUNT_FILE names a file, is loaded from and saved to that file.
	/// </summary>
	public static class AccountService
	{
		public class Account
		{
			public int Id { get; set; }
			public string Login { get; set; }
			public string Name { get; set; }
			public string Email { get; set; }
			public string Password { get; set; }
			public bool Validated { get; set; }
			public DateTime JoinDate { get; set; }
			public bool Newsletter { get; set; }
			public List<string> Features { get; set; } = new List<string>();
			public List<int> Subscriptions { get; set; } = new List<int>();
			/// <summary>Per-application key/value game data, by application id.</summary>
			public Dictionary<string, Dictionary<string, string>> GameData { get; set; } = new Dictionary<string, Dictionary<string, string>>();
			public string CognitoIdentityId { get; set; }
		}

		public class NewsletterList
		{
			public int Id { get; set; }
			public string Name { get; set; }
			public string Description { get; set; }
			public string Language { get; set; } = "en";
		}

		class Store
		{
			public int NextUserId { get; set; } = 1;
			public List<Account> Accounts { get; set; } = new List<Account>();
			public List<NewsletterList> Newsletters { get; set; } = new List<NewsletterList>();
		}

		public struct Answer
		{
			public int Status;
			public string Text;
		}

		static readonly object _lock = new object();
		static Store _store;
		static readonly Dictionary<string, int> _tokens = new Dictionary<string, int>();
		static string _loadedFile;
		/// <summary>
		/// Paid features (mom-dlc-*) by user id. This service cannot check a purchase, so it reports
		/// only these, set by a test's own call; its data file, settings and the features route grant none.
		/// </summary>
		static readonly HashSet<(int, string)> _paidFeaturesForTest = new HashSet<(int, string)>();

		/// <summary>False makes every request fail as if the machine were offline (status 0).</summary>
		public static bool Online { get; set; } = true;

		public static string BaseUrl
		{
			get
			{
				string url = Environment.GetEnvironmentVariable("TORSANIX_ACCOUNT_URL");
				return string.IsNullOrEmpty(url) ? "http://127.0.0.1:8791" : url.TrimEnd('/');
			}
		}

		/// <summary>Cognito identity pool and S3 bucket handed out by the cognito route (settings).</summary>
		public static string IdentityPoolId => Setting("TORSANIX_COGNITO_POOL", "us-east-1:00000000-0000-0000-0000-000000000000");
		public static string S3Bucket => Setting("TORSANIX_S3_BUCKET", "mom-cloudsave-prod");
		public static string S3BucketRegion => Setting("TORSANIX_S3_REGION", "us-east-1");

		static string Setting(string name, string fallback)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : v;
		}

		static readonly JsonSerializerOptions _fileOptions = new JsonSerializerOptions { WriteIndented = true };

		static Store Data
		{
			get
			{
				string file = Environment.GetEnvironmentVariable("TORSANIX_ACCOUNT_FILE");
				if (_store == null || (!string.IsNullOrEmpty(file) && file != _loadedFile))
				{
					_store = null;
					_loadedFile = file;
					if (!string.IsNullOrEmpty(file) && File.Exists(file))
					{
						try { _store = JsonSerializer.Deserialize<Store>(File.ReadAllText(file), _fileOptions); }
						catch (Exception) { _store = null; }
					}
					if (_store == null)
						_store = new Store();
				}
				return _store;
			}
		}

		static void Save()
		{
			if (string.IsNullOrEmpty(_loadedFile))
				return;
			string dir = Path.GetDirectoryName(Path.GetFullPath(_loadedFile));
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			File.WriteAllText(_loadedFile, JsonSerializer.Serialize(_store, _fileOptions));
		}

		#region Host side (tests, player)

		/// <summary>Drops every account, newsletter and session (the file, if any, is rewritten empty).</summary>
		public static void Reset()
		{
			lock (_lock)
			{
				_store = new Store();
				_loadedFile = Environment.GetEnvironmentVariable("TORSANIX_ACCOUNT_FILE");
				_tokens.Clear();
				_paidFeaturesForTest.Clear();
				Online = true;
				Save();
			}
		}

		public static int CreateAccount(string login, string email, string password, string name = null, bool validated = true, DateTime? joinDate = null)
		{
			lock (_lock)
			{
				if (FindByLogin(login) != null)
					throw new InvalidOperationException("login already taken: " + login);
				if (!string.IsNullOrEmpty(email) && FindByEmail(email) != null)
					throw new InvalidOperationException("email already taken: " + email);
				var account = new Account
				{
					Id = Data.NextUserId++,
					Login = login,
					Email = email,
					Password = password,
					Name = name ?? login,
					Validated = validated,
					JoinDate = joinDate ?? DateTime.Now,
				};
				Data.Accounts.Add(account);
				Save();
				return account.Id;
			}
		}

		/// <summary>Changes an account through the given action and saves.</summary>
		public static void UpdateAccount(int userId, Action<Account> change)
		{
			lock (_lock)
			{
				var account = Data.Accounts.FirstOrDefault(a => a.Id == userId);
				if (account == null)
					throw new InvalidOperationException("no account " + userId);
				change(account);
				Save();
			}
		}

		public static void GivePaidFeatureForTest(int userId, string tag)
		{
			lock (_lock) _paidFeaturesForTest.Add((userId, tag));
		}

		public static void AddNewsletter(int id, string name, string description)
		{
			lock (_lock)
			{
				Data.Newsletters.RemoveAll(n => n.Id == id);
				Data.Newsletters.Add(new NewsletterList { Id = id, Name = name, Description = description });
				Save();
			}
		}

		#endregion

		static Account FindByLogin(string login)
		{
			return login == null ? null : Data.Accounts.FirstOrDefault(a => string.Equals(a.Login, login, StringComparison.OrdinalIgnoreCase));
		}

		static Account FindByEmail(string email)
		{
			return email == null ? null : Data.Accounts.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
		}

		#region Requests

		/// <summary>
		/// Handles one request. path is relative to BaseUrl (an absolute URL on BaseUrl is accepted too).
		/// </summary>
		public static Answer Handle(string method, string path, string body, string token)
		{
			if (!Online)
				return new Answer { Status = 0, Text = null };

			lock (_lock)
			{
				try
				{
					return Route(method ?? "GET", path ?? "", body, token);
				}
				catch (Exception e)
				{
					return Error(500, "server_error", e.Message);
				}
			}
		}

		static Answer Route(string method, string path, string body, string token)
		{
			if (path.StartsWith(BaseUrl, StringComparison.OrdinalIgnoreCase))
				path = path.Substring(BaseUrl.Length);
			Dictionary<string, string> query = new Dictionary<string, string>();
			int q = path.IndexOf('?');
			if (q >= 0)
			{
				foreach (string pair in path.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
					query[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
				}
				path = path.Substring(0, q);
			}
			string[] parts = path.Trim('/').Split('/');
			JsonElement json = default;
			if (!string.IsNullOrEmpty(body))
				json = JsonDocument.Parse(body).RootElement;

			// Public routes.
			if (method == "POST" && path == "/oauth/token")
				return Login(json);
			if (method == "GET" && path == "/main/v1/users")
				return Search(query);
			if (method == "POST" && parts.Length == 6 && parts[2] == "users" && parts[4] == "password" && parts[5] == "reset")
				return ResetPassword(parts[3]);
			if (method == "GET" && path == "/main/v1/subscriptions")
				return SubscriptionList(query);
			if (method == "GET" && parts.Length == 5 && parts[2] == "users" && parts[4] == "avatar")
				return AvatarOf(parts[3]);

			// Private routes: the bearer token names the user.
			Account me = null;
			int userId;
			if (token != null && _tokens.TryGetValue(token, out userId))
				me = Data.Accounts.FirstOrDefault(a => a.Id == userId);
			if (me == null)
				return Error(401, "unauthorized", "A valid access token is required");

			if (parts.Length >= 4 && parts[2] == "user" && parts[3] == "me")
			{
				string rest = string.Join("/", parts.Skip(4));
				switch (method + " " + rest)
				{
					case "GET ": return Ok(UserJson(me));
					case "GET cognito": return Cognito(me);
					case "PUT email": return UpdateEmail(me, json);
					case "PUT newsletter": me.Newsletter = json.GetProperty("newsletter").GetBoolean(); Save(); return Ok(null);
					case "GET subscriptions": return Ok(SubscriptionsJson(Data.Newsletters.Where(n => me.Subscriptions.Contains(n.Id))));
					case "PUT subscriptions": return EditSubscriptions(me, json);
					case "POST features": return GiveFeature(me, json);
				}
				if (parts.Length == 6 && parts[4] == "gamedata")
				{
					if (method == "GET")
						return Ok(GameData(me, parts[5]));
					if (method == "PUT")
						return SetGameData(me, parts[5], json);
				}
			}
			if (parts.Length == 5 && parts[2] == "users" && parts[4] == "features" && method == "PATCH")
				return AddRemoveFeatures(me, parts[3], json);

			return Error(404, "not_found", "No route " + method + " " + path);
		}

		static Answer Login(JsonElement json)
		{
			string login = Str(json, "username");
			string password = Str(json, "password");
			var account = FindByLogin(login) ?? FindByEmail(login);
			if (account == null || account.Password != password)
				return Error(401, "invalid_grant", "Bad login or password");
			string token = Guid.NewGuid().ToString("N");
			_tokens[token] = account.Id;
			return Ok(new Dictionary<string, object> { { "access_token", token }, { "token_type", "bearer" }, { "user_id", account.Id } });
		}

		/// <summary>Exact (case-insensitive) match on login or email, all on one page.</summary>
		static Answer Search(Dictionary<string, string> query)
		{
			IEnumerable<Account> found;
			string key;
			if (query.TryGetValue("login", out key))
				found = Data.Accounts.Where(a => string.Equals(a.Login, key, StringComparison.OrdinalIgnoreCase));
			else if (query.TryGetValue("email", out key))
				found = Data.Accounts.Where(a => string.Equals(a.Email, key, StringComparison.OrdinalIgnoreCase));
			else
				return Error(400, "bad_request", "login or email is required");

			var elements = found.Select(a => new Dictionary<string, object> { { "LoginName", a.Login }, { "UserId", a.Id } }).ToList();
			return Ok(new Dictionary<string, object> { { "total", elements.Count }, { "elements", elements }, { "links", new Dictionary<string, object>() } });
		}

		static Answer ResetPassword(string id)
		{
			var account = int.TryParse(id, out int userId) ? Data.Accounts.FirstOrDefault(a => a.Id == userId) : null;
			if (account == null)
				return Error(404, "not_found", "No such user");
			return Ok(null);
		}

		static Answer AvatarOf(string id)
		{
			var account = int.TryParse(id, out int userId) ? Data.Accounts.FirstOrDefault(a => a.Id == userId) : null;
			if (account == null)
				return Error(404, "not_found", "No such user");
			// The service keeps no pictures.
			return Error(404, "no_avatar", "The user has no avatar");
		}

		static Answer SubscriptionList(Dictionary<string, string> query)
		{
			string lang = query.TryGetValue("lang", out string l) ? l : null;
			return Ok(SubscriptionsJson(Data.Newsletters.Where(n => lang == null || n.Language == lang)));
		}

		static object SubscriptionsJson(IEnumerable<NewsletterList> lists)
		{
			return new Dictionary<string, object>
			{
				{ "Subscriptions", lists.Select(n => new Dictionary<string, object> { { "Id", n.Id }, { "Name", n.Name }, { "Description", n.Description } }).ToList() }
			};
		}

		static Answer EditSubscriptions(Account me, JsonElement json)
		{
			var ids = json.GetProperty("subscriptions").EnumerateArray().Select(e => e.GetInt32()).ToList();
			foreach (int id in ids)
			{
				if (!Data.Newsletters.Any(n => n.Id == id))
					return Error(404, "not_found", "No newsletter " + id);
			}
			me.Subscriptions = ids.Distinct().ToList();
			Save();
			return Ok(null);
		}

		static Answer UpdateEmail(Account me, JsonElement json)
		{
			string email = Str(json, "email");
			if (string.IsNullOrEmpty(email) || !email.Contains("@"))
				return Error(400, "bad_request", "A valid email is required");
			var other = FindByEmail(email);
			if (other != null && other != me)
				return Error(409, "conflict", "Email already in use");
			if (!string.Equals(me.Email, email, StringComparison.Ordinal))
			{
				me.Email = email;
				me.Validated = false;
			}
			Save();
			return Ok(null);
		}

		static Answer GiveFeature(Account me, JsonElement json)
		{
			string tag = Str(json, "feature");
			if (string.IsNullOrEmpty(tag))
				return Error(400, "bad_request", "A feature tag is required");
			if (!me.Features.Contains(tag))
				me.Features.Add(tag);
			Save();
			return Ok(null);
		}

		static Answer AddRemoveFeatures(Account me, string id, JsonElement json)
		{
			if (!int.TryParse(id, out int userId) || userId != me.Id)
				return Error(403, "forbidden", "Only the signed-in user's features can be changed");
			var add = Strings(json, "add");
			var remove = Strings(json, "remove");
			foreach (string tag in add)
				if (!me.Features.Contains(tag))
					me.Features.Add(tag);
			foreach (string tag in remove)
				me.Features.Remove(tag);
			Save();
			return Ok(null);
		}

		static Dictionary<string, string> GameData(Account me, string appId)
		{
			return me.GameData.TryGetValue(appId, out var data) ? new Dictionary<string, string>(data) : new Dictionary<string, string>();
		}

		static Answer SetGameData(Account me, string appId, JsonElement json)
		{
			if (!me.GameData.TryGetValue(appId, out var data))
				me.GameData[appId] = data = new Dictionary<string, string>();
			foreach (var property in json.EnumerateObject())
				data[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
			Save();
			return Ok(GameData(me, appId));
		}

		static Answer Cognito(Account me)
		{
			if (string.IsNullOrEmpty(me.CognitoIdentityId))
			{
				string region = IdentityPoolId.Contains(":") ? IdentityPoolId.Substring(0, IdentityPoolId.IndexOf(':')) : "us-east-1";
				me.CognitoIdentityId = region + ":" + Guid.NewGuid().ToString();
				Save();
			}
			// This route answers with the body as-is (error/status/data), like the service's envelope.
			return new Answer
			{
				Status = 200,
				Text = JsonSerializer.Serialize(new Dictionary<string, object>
				{
					{ "error", false },
					{ "status", 200 },
					{ "data", new Dictionary<string, object>
						{
							{ "identityId", me.CognitoIdentityId },
							{ "cognitoToken", Guid.NewGuid().ToString("N") },
							{ "expirationTime", 3600 },
							{ "identityPoolId", IdentityPoolId },
							{ "s3Bucket", S3Bucket },
							{ "s3BucketRegion", S3BucketRegion },
						}
					},
				})
			};
		}

		static object UserJson(Account a)
		{
			return new Dictionary<string, object>
			{
				{ "UserId", a.Id },
				{ "LoginName", a.Login },
				{ "Name", a.Name },
				{ "Email", a.Email },
				{ "Validated", a.Validated },
				{ "JoinDate", a.JoinDate },
				{ "Features", a.Features.Where(f => !f.StartsWith("mom-dlc-")).Concat(_paidFeaturesForTest.Where(p => p.Item1 == a.Id).Select(p => p.Item2)).ToList() },
				{ "Newsletter", a.Newsletter },
			};
		}

		static string Str(JsonElement json, string name)
		{
			if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String)
				return value.GetString();
			return null;
		}

		static List<string> Strings(JsonElement json, string name)
		{
			if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.Array)
				return value.EnumerateArray().Select(e => e.GetString()).ToList();
			return new List<string>();
		}

		static Answer Ok(object data)
		{
			return new Answer { Status = 200, Text = JsonSerializer.Serialize(new Dictionary<string, object> { { "error", false }, { "status", 200 }, { "data", data } }) };
		}

		static Answer Error(int status, string error, string description)
		{
			return new Answer
			{
				Status = status,
				Text = JsonSerializer.Serialize(new Dictionary<string, object>
				{
					{ "error", error }, { "status", status }, { "error_description", description }, { "error_code", error },
				})
			};
		}

		#endregion
	}
}

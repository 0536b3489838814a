// Small working replacement for the Firebase Realtime Database (a server): one in-memory tree
// behind every reference, push keys in push order, children in key order, and value listeners
// called back with a snapshot of their path through the main-thread queue, as on a phone.
using System.Text.Json;
using Android;
using Firebase;
using Node = System.Collections.Generic.SortedDictionary<string, object>;

namespace Firebase.Database
{
	public interface IValueEventListener
	{
		void OnCancelled(DatabaseError error);
		void OnDataChange(DataSnapshot snapshot);
	}

	public class DatabaseError { }

	public class FirebaseDatabase
	{
		internal static Node Root = new Node(StringComparer.Ordinal);
		internal static readonly List<(string[] Path, IValueEventListener Listener)> Listeners = new List<(string[], IValueEventListener)>();
		internal static long Pushed;

		public static FirebaseDatabase Instance { get; } = new FirebaseDatabase();

		public static FirebaseDatabase GetInstance(FirebaseApp app) => Instance;

		public DatabaseReference GetReference(string path) => new DatabaseReference(Split(path));

		internal static void Reset()
		{
			Root = new Node(StringComparer.Ordinal);
			Listeners.Clear();
			Pushed = 0;
		}

		internal static string[] Split(string path) => path.Split('/', StringSplitOptions.RemoveEmptyEntries);

		internal static object Get(object node, IEnumerable<string> path)
		{
			foreach (var key in path)
				node = (node as Node)?.GetValueOrDefault(key);
			return node;
		}

		/// <summary>Posts to the listener a snapshot of its path as it is now.</summary>
		internal static void Post(string[] path, IValueEventListener listener)
		{
			var snapshot = new DataSnapshot(path.LastOrDefault(), Copy(Get(Root, path)));
			Device.Post(() => listener.OnDataChange(snapshot));
		}

		static object Copy(object value) => value is Node node
			? new Node(node.ToDictionary(c => c.Key, c => Copy(c.Value)), StringComparer.Ordinal)
			: value;
	}

	public class DatabaseReference
	{
		readonly string[] path;

		internal DatabaseReference(string[] path) { this.path = path; }

		public DatabaseReference Child(string path) => new DatabaseReference(this.path.Concat(FirebaseDatabase.Split(path)).ToArray());

		public DatabaseReference Push() => Child("-N" + (++FirebaseDatabase.Pushed).ToString("D12"));

		public void AddValueEventListener(IValueEventListener listener)
		{
			FirebaseDatabase.Listeners.Add((path, listener));
			FirebaseDatabase.Post(path, listener);
		}

		public void RemoveValue() => SetValue(null);

		/// <summary>Runs the handler on the value as it is now and sets what it leaves, as one step; tells the handler through the main-thread queue.</summary>
		public void RunTransaction(Transaction.IHandler handler)
		{
			var data = new MutableData { Value = FirebaseDatabase.Get(FirebaseDatabase.Root, path) };
			handler.DoTransaction(data);
			SetValue(data.Value);
			var snapshot = new DataSnapshot(path.LastOrDefault(), FirebaseDatabase.Get(FirebaseDatabase.Root, path));
			Device.Post(() => handler.OnComplete(null, true, snapshot));
		}

		/// <summary>Sets a string, int, long, double or bool, or a whole subtree from a dictionary or a JSON object.</summary>
		public void SetValue(object value)
		{
			FirebaseDatabase.Root = Put(FirebaseDatabase.Root, 0, Normalize(value)) as Node ?? new Node(StringComparer.Ordinal);
			foreach (var (at, listener) in FirebaseDatabase.Listeners.ToList())
				if (at.Take(path.Length).SequenceEqual(path.Take(at.Length)))
					FirebaseDatabase.Post(at, listener);
		}

		/// <summary>The node with value put at path[i..]; null where nothing is left in it.</summary>
		object Put(object node, int i, object value)
		{
			if (i == path.Length)
				return value;
			var tree = node as Node ?? new Node(StringComparer.Ordinal);
			var child = Put(tree.GetValueOrDefault(path[i]), i + 1, value);
			if (child == null)
				tree.Remove(path[i]);
			else
				tree[path[i]] = child;
			return tree.Count == 0 ? null : tree;
		}

		static object Normalize(object value) => value switch
		{
			JsonElement { ValueKind: JsonValueKind.Object } json => Tree(json.EnumerateObject().Select(p => (p.Name, Normalize(p.Value)))),
			JsonElement { ValueKind: JsonValueKind.String } json => json.GetString(),
			JsonElement { ValueKind: JsonValueKind.Number } json => json.TryGetInt32(out var i) ? (object)i : json.TryGetInt64(out var l) ? (object)l : json.GetDouble(),
			JsonElement { ValueKind: JsonValueKind.True or JsonValueKind.False } json => json.GetBoolean(),
			JsonElement => null,
			IDictionary<string, object> dictionary => Tree(dictionary.Select(c => (c.Key, Normalize(c.Value)))),
			_ => value
		};

		static Node Tree(IEnumerable<(string Key, object Value)> children)
		{
			var tree = new Node(StringComparer.Ordinal);
			foreach (var (key, value) in children.Where(c => c.Value != null))
				tree[key] = value;
			return tree.Count == 0 ? null : tree;
		}
	}

	public static class Transaction
	{
		public interface IHandler
		{
			Result DoTransaction(MutableData currentData);
			void OnComplete(DatabaseError error, bool committed, DataSnapshot currentData);
		}

		public class Result { }

		public static Result Success(MutableData data) => new Result();
	}

	/// <summary>A leaf's value for a transaction to read and set.</summary>
	public class MutableData
	{
		public object Value { get; set; }
	}

	public class DataSnapshot
	{
		internal DataSnapshot(string key, object value) { Key = key; Value = value; }

		public string Key { get; }

		/// <summary>A leaf's value as it was set, a subtree's children by key, or null where nothing is.</summary>
		public object Value { get; }

		public IEnumerable<DataSnapshot> Children => (Value as Node ?? new Node()).Select(c => new DataSnapshot(c.Key, c.Value));

		public object GetValue(bool useHashMap) => Value;

		public bool Exists() => Value != null;

		public bool HasChild(string path) => Child(path).Exists();

		public DataSnapshot Child(string path)
		{
			var keys = FirebaseDatabase.Split(path);
			return new DataSnapshot(keys.Last(), FirebaseDatabase.Get(Value, keys));
		}
	}

	public static class DataSnapshotExtensions
	{
		public static IEnumerable<DataSnapshot> ToEnumerable(this IEnumerable<DataSnapshot> children) => children;
	}
}

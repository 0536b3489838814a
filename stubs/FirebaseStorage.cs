// Small working replacement for Firebase Storage (a server): PutAsync writes the bytes to
// firebase-storage/BUCKET/PATH under the temp directory and gives that file's URL as the
// download URL.
namespace Firebase.Storage
{
	public class FirebaseStorage
	{
		readonly string bucket;

		public FirebaseStorage(string bucket) { this.bucket = bucket; }

		public FirebaseStorageReference Child(string path)
			=> new FirebaseStorageReference(Path.Combine(Path.GetTempPath(), "firebase-storage", bucket, path));
	}

	public class FirebaseStorageReference
	{
		readonly string path;

		internal FirebaseStorageReference(string path) { this.path = path; }

		public FirebaseStorageReference Child(string path) => new FirebaseStorageReference(Path.Combine(this.path, path));

		public Task<string> PutAsync(Stream stream)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (var file = File.Create(path))
				stream.CopyTo(file);
			return Task.FromResult(new Uri(path).AbsoluteUri);
		}
	}

	public class FirebaseStorageException : Exception { }
}

// Stands in for Unity's WWW and WWWForm: real HTTP with HttpClient, done synchronously when the WWW is made.
// Each request names in its header Engine-Clock this engine and its simulated seconds so far (the server stand-in's clock).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine {
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WWWForm {
		readonly List<(string name, string value)> fields = new();
		readonly List<(string name, byte[] data)> files = new();
		const string boundary = "----EngineFormBoundary";
		public void AddField(string fieldName, string value) => fields.Add((fieldName, value));
		public void AddBinaryData(string fieldName, byte[] contents) => files.Add((fieldName, contents));
		internal Dictionary<string, string> headers => new() {
			["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + boundary };
		// url-encoded fields, or multipart/form-data once binary data was added
		public byte[] data {
			get {
				if (files.Count == 0) return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(f.value ?? ""))));
				var m = new MemoryStream();
				void W(string s) { var b = Encoding.UTF8.GetBytes(s); m.Write(b, 0, b.Length); }
				foreach (var (n, v) in fields) W($"--{boundary}\r\nContent-Disposition: form-data; name=\"{n}\"\r\n\r\n{v}\r\n");
				foreach (var (n, d) in files) { W($"--{boundary}\r\nContent-Disposition: form-data; name=\"{n}\"; filename=\"{n}.dat\"\r\nContent-Type: application/octet-stream\r\n\r\n"); m.Write(d, 0, d.Length); W("\r\n"); }
				W($"--{boundary}--\r\n");
				return m.ToArray();
			}
		}
	}

	// GET, or POST of postData (as application/x-www-form-urlencoded unless the headers name another type).
	// The request is over when the constructor returns: isDone is true; error is null on a 2xx answer.
	public sealed class WWW : YieldInstruction {
		static readonly HttpClient client = new() { Timeout = TimeSpan.FromSeconds(30) };
		static readonly string engine = Guid.NewGuid().ToString("N");
		readonly string url;
		readonly byte[] bytes = new byte[0];
		public string error { get; }
		public bool isDone => true;
		public string text => Encoding.UTF8.GetString(bytes);
		public Texture2D texture => new Texture2D { name = url.Substring(url.LastIndexOf('/') + 1) };

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			try {
				var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				req.Headers.Add("Engine-Clock", engine + " " + Time.now.ToString(System.Globalization.CultureInfo.InvariantCulture));
				if (postData != null) {
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (var h in headers) {
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { if (req.Content != null) req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value); }
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using var resp = client.Send(req);
				bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			} catch (Exception e) {
				error = e is HttpRequestException h && h.InnerException != null ? h.InnerException.Message : e.Message;
			}
		}
	}
}

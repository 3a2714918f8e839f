// Stands in for UnityEngine.WWW: really fetches http(s) URLs (HttpClient, in the background) and file:// or plain paths (at once).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Http = new HttpClient();
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Done;
		byte[] m_Bytes;
		string m_Error;
		AssetBundle m_Bundle;
		bool m_BundleMade;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, byte[] postData)
		{
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
				Fetch(uri, postData);
			else
				ReadFile(uri != null && uri.IsFile ? uri.LocalPath : url);
		}

		// 與 new WWW(url) 相同
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		void ReadFile(string path)
		{
			try
			{
				m_Bytes = File.ReadAllBytes(path);
			}
			catch (Exception)
			{
				m_Error = "Couldn't open file " + path;
			}
			m_Done = true;
		}

		async void Fetch(Uri uri, byte[] postData)
		{
			try
			{
				HttpResponseMessage resp;
				if (postData != null)
				{
					ByteArrayContent content = new ByteArrayContent(postData);
					content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					resp = await s_Http.PostAsync(uri, content, m_Cancel.Token);
				}
				else resp = await s_Http.GetAsync(uri, m_Cancel.Token);
				m_Bytes = await resp.Content.ReadAsByteArrayAsync();
				if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception ex)
			{
				m_Error = ex is OperationCanceledException ? "Aborted" : ex.Message;
			}
			m_Done = true;
		}

		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Jumps straight from 0 to 1, whereas Unity's WWW reports intermediate download progress.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
		public string text
		{
			get
			{
				if (!m_Done || m_Bytes == null) return "";
				using (StreamReader r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true)) return r.ReadToEnd();
			}
		}
		// 下載的內容是資源包時才有值
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_Done || m_Error != null) return null;
				if (!m_BundleMade) { m_BundleMade = true; m_Bundle = AssetBundle.FromBytes(m_Bytes); }
				return m_Bundle;
			}
		}

		public void Dispose()
		{
			if (!m_Done) m_Cancel.Cancel();
			m_Bytes = null;
			m_Bundle = null;
		}
	}
}

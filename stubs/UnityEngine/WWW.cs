// Stand-in for the Unity 4 engine (UnityEngine): WWW, a real HTTP GET (yield it in a coroutine to wait until isDone).
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes;
		string m_Error;

		/// <summary>Starts the GET at once, on a worker thread.</summary>
		public WWW(string url)
		{
			m_Url = url;
			Task.Run(Fetch);
		}

		void Fetch()
		{
			try
			{
				HttpResponseMessage response = s_Client.GetAsync(m_Url).Result;
				m_Bytes = response.Content.ReadAsByteArrayAsync().Result;
				if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				m_Bytes = new byte[0];
				m_Error = e.GetBaseException().Message;
			}
			m_Done = true;
		}

		public bool isDone { get { return m_Done; } }

		/// <summary>Null when the request succeeded.</summary>
		public string error { get { return m_Done ? m_Error : null; } }

		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }

		/// <summary>The body as UTF-8 text (a leading byte-order mark dropped).</summary>
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		/// <summary>A new texture from the body on each call, as in Unity.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		/// <summary>URL-encodes s: spaces as '+', other reserved bytes as %XX.</summary>
		public static string EscapeURL(string s)
		{
			return s == null ? null : WebUtility.UrlEncode(s);
		}
	}
}

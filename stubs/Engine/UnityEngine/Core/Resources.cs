// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): assets are what the host registered under a path. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return (T)Find(path, typeof(T)); }

		// The asset is there at once; isDone comes at the end of the frame.
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var rr = new ResourceRequest { asset = Find(path, type) };
			StandIn.pendingOps.Add(() => { rr.Complete(); return true; });
			return rr;
		}

		static Object Find(string path, Type type)
		{
			Object o;
			if (!StandIn.resources.TryGetValue(path, out o)) return null;
			if (type.IsInstanceOfType(o)) return o;
			var go = o as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		string decoded;

		internal TextAsset(byte[] bytes) { data = bytes; }

		public string text
		{
			get
			{
				if (decoded == null)
					using (var r = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) decoded = r.ReadToEnd();
				return decoded;
			}
		}
		public override string ToString() { return text; }
	}
}

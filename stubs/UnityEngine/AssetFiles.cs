// Stand-in for the engine's asset import (UnityEngine): one asset file read by extension (.asset JSON, text, .png, .wav).
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	internal static class AssetFiles
	{
		static readonly string[] s_Text = { ".txt", ".csv", ".bytes" };

		internal static Object Load(string filePathWithoutExtension, Type type)
		{
			string file;
			Type kind;
			type = type ?? typeof(Object);
			if (!Find(filePathWithoutExtension, type, out file, out kind))
			{
				return null;
			}
			Object o = LoadFile(file, kind, type, null);
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}

		// The file that holds an asset of that type, and the kind of object it gives.
		internal static bool Find(string pathWithoutExtension, Type type, out string file, out Type kind)
		{
			file = null;
			kind = null;
			if (type.IsAssignableFrom(typeof(ScriptableObject)) || typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (Try(pathWithoutExtension, ".asset", out file))
				{
					kind = typeof(ScriptableObject).IsAssignableFrom(type) ? type : typeof(ScriptableObject);
					return true;
				}
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (string ext in s_Text)
				{
					if (Try(pathWithoutExtension, ext, out file))
					{
						kind = typeof(TextAsset);
						return true;
					}
				}
			}
			if (type == typeof(Sprite) || type.IsAssignableFrom(typeof(Texture2D)))
			{
				if (Try(pathWithoutExtension, ".png", out file) || Try(pathWithoutExtension, ".jpg", out file))
				{
					kind = type == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D);
					return true;
				}
			}
			if (type.IsAssignableFrom(typeof(AudioClip)) && Try(pathWithoutExtension, ".wav", out file))
			{
				kind = typeof(AudioClip);
				return true;
			}
			return false;
		}

		// Exact path first, then a case-insensitive walk (the engine's asset paths ignore case).
		static bool Try(string pathWithoutExtension, string ext, out string file)
		{
			file = pathWithoutExtension + ext;
			if (File.Exists(file))
			{
				return true;
			}
			string full = Path.GetFullPath(file);
			string root = Path.GetPathRoot(full);
			string current = root;
			foreach (string part in full.Substring(root.Length).Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries))
			{
				if (!Directory.Exists(current))
				{
					return false;
				}
				string match = null;
				foreach (string entry in Directory.EnumerateFileSystemEntries(current))
				{
					if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase))
					{
						match = entry;
						break;
					}
				}
				if (match == null)
				{
					return false;
				}
				current = match;
			}
			file = current;
			return File.Exists(file);
		}

		// Reads one file; onCreated sees the object before its fields are filled (so assets may refer to each other).
		internal static Object LoadFile(string file, Type kind, Type requested, Action<Object> onCreated)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			Object result;
			if (kind == typeof(TextAsset))
			{
				result = new TextAsset(File.ReadAllBytes(file));
			}
			else if (kind == typeof(Texture2D) || kind == typeof(Sprite))
			{
				int w, h;
				ReadPngSize(file, out w, out h);
				// Only the size is read here, so the texture holds no pixels, unlike a texture
				// Unity imports.
				Texture2D tex = new Texture2D(w, h) { name = name };
				result = kind == typeof(Sprite) ? Sprite.Create(tex, new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f)) : tex;
			}
			else if (kind == typeof(AudioClip))
			{
				result = ReadWav(file);
			}
			else
			{
				return LoadAsset(file, kind, name, onCreated);
			}
			result.name = name;
			onCreated?.Invoke(result);
			return result;
		}

		static Object LoadAsset(string file, Type kind, string name, Action<Object> onCreated)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				JsonElement root = doc.RootElement;
				Type type = kind;
				JsonElement t;
				if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("$type", out t))
				{
					type = JsonAssets.FindType(t.GetString());
				}
				if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
				{
					Debug.LogError("Asset " + file + ": no concrete ScriptableObject type");
					return null;
				}
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
				so.name = name;
				onCreated?.Invoke(so);
				JsonAssets.Populate(so, root);
				Engine.AssetCreated(so);
				return so;
			}
		}

		static void ReadPngSize(string file, out int w, out int h)
		{
			w = h = 0;
			byte[] b = new byte[24];
			using (FileStream fs = File.OpenRead(file))
			{
				if (fs.Read(b, 0, 24) == 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
				{
					w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
					h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				}
			}
		}

		// Length from the RIFF header: data size / byte rate.
		static AudioClip ReadWav(string file)
		{
			AudioClip clip = new AudioClip();
			byte[] b = File.ReadAllBytes(file);
			if (b.Length < 12 || b[0] != 'R' || b[8] != 'W')
			{
				return clip;
			}
			int byteRate = 0;
			int pos = 12;
			while (pos + 8 <= b.Length)
			{
				string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
				int size = BitConverter.ToInt32(b, pos + 4);
				if (id == "fmt " && pos + 24 <= b.Length)
				{
					byteRate = BitConverter.ToInt32(b, pos + 16);
				}
				else if (id == "data" && byteRate > 0)
				{
					// Only the length is set, while Unity's AudioClip also carries sample data.
					clip.length = (float)size / byteRate;
					break;
				}
				pos += 8 + size + (size & 1);
			}
			return clip;
		}
	}
}

using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// The game's message log: every message shown, with its round and phase, kept in memory and written
	/// one JSON line a message to a file. Messages keep their key and packed inserts, so the text is rebuilt
	/// in the current language on Load and Reload.
	/// </summary>
	public class MasterMessageCache
	{
		private class LoggedInsert
		{
			public int Type;
			public int IntData;
			public string StringData;
			public int ExtraData;
		}

		private class LoggedMessage
		{
			public int Turn;
			public int Phase;
			public string Key;
			public LoggedInsert[] Inserts;
			[System.Text.Json.Serialization.JsonIgnore]
			public string Text;
		}

		private static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions { IncludeFields = true };
		private static readonly List<LoggedMessage> s_messages = new List<LoggedMessage>();
		// How many of s_messages are already in the file.
		private static int s_writtenCount;
		private static StreamWriter s_writer;

		public static string kFilePath
		{
			get { return FENVIBEXTools.GetWorkingDirectory() + "/SavedGame/Log"; }
		}

		/// <summary>
		/// The messages of one round in order: Message is the text, Data the phase (1 Mythos, 0 otherwise).
		/// </summary>
		public static List<LogMessage> GetMessages(int turn)
		{
			List<LogMessage> messages = new List<LogMessage>();
			foreach (LoggedMessage message in s_messages)
			{
				if (message.Turn == turn)
					messages.Add(new LogMessage { Message = message.Text, Data = message.Phase });
			}
			return messages;
		}

		public static void AddMessage(string key, int turn, int phase)
		{
			if (string.IsNullOrEmpty(key))
				return;

			LoggedMessage message = new LoggedMessage { Turn = turn, Phase = phase, Key = key };
			message.Text = BuildText(message);
			Add(message);
		}

		/// <summary>
		/// Logs the text the packet was last resolved to, with its packed inserts; a packet is not resolved
		/// here, since resolving can spawn items and monsters.
		/// </summary>
		public static void AddMessage(LocalizationPacket message, int turn, int phase)
		{
			if (message == null || string.IsNullOrEmpty(message.Key))
				return;

			MoM_LocalizationPacket packet = message as MoM_LocalizationPacket;
			if (packet == null || packet.Inserts == null)
			{
				AddMessage(message.Key, turn, phase);
				return;
			}

			LoggedMessage logged = new LoggedMessage { Turn = turn, Phase = phase, Key = packet.Key };
			if (packet.UniqueArgCount > 0)
			{
				logged.Inserts = new LoggedInsert[packet.Inserts.Length];
				for (int i = 0; i < packet.Inserts.Length; i++)
				{
					MoM_LocalizationPacket.PacketInsert insert = packet.Inserts[i];
					if (insert != null && insert.IsUsed)
					{
						logged.Inserts[i] = new LoggedInsert { Type = (int)insert.Filter, IntData = insert.CompressedIntData, StringData = insert.CompressedStringData, ExtraData = insert.CompressedExtraData };
					}
				}
			}
			logged.Text = string.IsNullOrEmpty(packet.LocalizedValue) ? BuildText(logged) : packet.LocalizedValue;
			Add(logged);
		}

		/// <summary>
		/// Without append the file starts over with the messages logged since the last close; with append
		/// the messages not yet in the file are added to it.
		/// </summary>
		public static void OpenLogStream(string path, bool append)
		{
			CloseWriter();
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);

			s_writer = new StreamWriter(path, append);
			if (!append)
				s_writtenCount = 0;
			WritePending();
		}

		public static void FlushLogStream()
		{
			if (s_writer != null)
				s_writer.Flush();
		}

		/// <summary>
		/// Ends the game's log: the file is closed and the messages are cleared.
		/// </summary>
		public static void CloseLogStream()
		{
			CloseWriter();
			s_messages.Clear();
			s_writtenCount = 0;
		}

		/// <summary>
		/// Replaces the messages with those in the file (none when it is missing).
		/// </summary>
		public static void Load(string path)
		{
			s_messages.Clear();
			s_messages.AddRange(ReadFile(path));
			s_writtenCount = s_messages.Count;
		}

		/// <summary>
		/// Reads the file again and rebuilds every text in the current language; messages not yet written
		/// are kept.
		/// </summary>
		public static void Reload(string path)
		{
			if (s_writer != null)
				s_writer.Flush();

			List<LoggedMessage> pending = s_messages.GetRange(s_writtenCount, s_messages.Count - s_writtenCount);
			s_messages.Clear();
			s_messages.AddRange(ReadFile(path));
			s_writtenCount = s_messages.Count;
			s_messages.AddRange(pending);
			foreach (LoggedMessage message in s_messages)
				message.Text = BuildText(message);
		}

		private static void Add(LoggedMessage message)
		{
			s_messages.Add(message);
			WritePending();
		}

		private static void WritePending()
		{
			if (s_writer == null)
				return;

			for (; s_writtenCount < s_messages.Count; s_writtenCount++)
				s_writer.WriteLine(JsonSerializer.Serialize(s_messages[s_writtenCount], s_jsonOptions));
		}

		private static void CloseWriter()
		{
			if (s_writer != null)
			{
				s_writer.Dispose();
				s_writer = null;
			}
		}

		private static List<LoggedMessage> ReadFile(string path)
		{
			List<LoggedMessage> messages = new List<LoggedMessage>();
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return messages;

			string[] lines;
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (StreamReader reader = new StreamReader(stream))
			{
				lines = reader.ReadToEnd().Split('\n');
			}

			foreach (string line in lines)
			{
				if (string.IsNullOrWhiteSpace(line))
					continue;
				LoggedMessage message = JsonSerializer.Deserialize<LoggedMessage>(line, s_jsonOptions);
				message.Text = BuildText(message);
				messages.Add(message);
			}
			return messages;
		}

		private static string BuildText(LoggedMessage message)
		{
			if (message.Inserts == null || message.Inserts.Length == 0)
				return Localization.Get(message.Key);

			string key = message.Key;
			string[] values = new string[message.Inserts.Length];
			for (int i = 0; i < message.Inserts.Length; i++)
			{
				LoggedInsert insert = message.Inserts[i];
				if (insert == null)
				{
					values[i] = string.Empty;
					continue;
				}

				values[i] = MoM_LocalizationPacket.DecompressInsert(insert.Type, insert.IntData, insert.StringData, insert.ExtraData);
				// A female random investigator selects the "_ALT" wording, as when the message was shown.
				if (insert.Type == (int)LocalizationFilterType.RandomInvestigator && insert.ExtraData == (int)InvestigatorGender.Female)
					key = message.Key + "_ALT";
			}

			return string.Format(Localization.Get(key), (object[])values);
		}
	}
}

// Stands in for the engine's WWW, which the game uses only to read sound files.
using System;
using System.IO;

namespace UnityEngine
{
	// The url is a local file path (a "file://" prefix is dropped); the file is read at once, so waiting on it
	// ends straight away.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly string path;
		private readonly byte[] data;

		public WWW(string url)
		{
			this.url = url;
			path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
			try
			{
				data = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public string url { get; private set; }
		// Null when the file was read.
		public string error { get; private set; }

		public override bool keepWaiting
		{
			get { return false; }
		}

		// A clip named after the file; a WAV file's header gives its length.
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
		{
			if (data == null)
				return null;
			AudioClip clip = new AudioClip();
			clip.name = Path.GetFileNameWithoutExtension(path);
			float seconds;
			if (audioType == AudioType.WAV && TryWavLength(data, out seconds))
				clip.length = seconds;
			return clip;
		}

		public void Dispose()
		{
		}

		// Length of a RIFF/WAVE file: the data chunk's size over the fmt chunk's bytes per second.
		private static bool TryWavLength(byte[] bytes, out float seconds)
		{
			seconds = 0f;
			if (bytes.Length < 12 || bytes[0] != 'R' || bytes[1] != 'I' || bytes[2] != 'F' || bytes[3] != 'F')
				return false;
			int byteRate = 0;
			int pos = 12;
			while (pos + 8 <= bytes.Length)
			{
				string id = System.Text.Encoding.ASCII.GetString(bytes, pos, 4);
				int size = BitConverter.ToInt32(bytes, pos + 4);
				if (id == "fmt " && pos + 20 <= bytes.Length)
					byteRate = BitConverter.ToInt32(bytes, pos + 16);
				else if (id == "data" && byteRate > 0)
				{
					seconds = (float)size / byteRate;
					return true;
				}
				pos += 8 + size + (size & 1);
			}
			return false;
		}
	}
}

// Stand-in for Unity's networking (web requests, WWW): downloads run on a worker thread, from disk or over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using NAudio.Wave;
using NLayer;

namespace UnityEngine.Networking
{
    /// <summary>The download shared by UnityWebRequest and WWW.</summary>
    internal static class Download
    {
        static readonly HttpClient client = new HttpClient();

        static bool IsHttp(string url)
        {
            return url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The file path of a file:// URL or plain path, or the path part of an http(s) URL.</summary>
        internal static string PathOf(string url)
        {
            if (IsHttp(url))
            {
                return Uri.UnescapeDataString(new Uri(url).AbsolutePath);
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return Uri.UnescapeDataString(url.Substring("file://".Length));
            }
            return url;
        }

        internal static string Text(byte[] data)
        {
            return data == null ? "" : Encoding.UTF8.GetString(data);
        }

        /// <summary>Runs on a worker thread and calls done(data, status, error) there; data is null when nothing came.</summary>
        internal static void Start(string url, Action<byte[], long, string> done)
        {
            Task.Run(async () =>
            {
                try
                {
                    if (!IsHttp(url))
                    {
                        done(File.ReadAllBytes(PathOf(url)), 200, null);
                        return;
                    }
                    using (var response = await client.GetAsync(url))
                    {
                        byte[] data = await response.Content.ReadAsByteArrayAsync();
                        long status = (long)response.StatusCode;
                        done(data, status, status >= 400 ? "HTTP/1.1 " + status + " " + response.ReasonPhrase : null);
                    }
                }
                catch (Exception e)
                {
                    done(null, 0, e.Message);
                }
            });
        }
    }

    public class UnityWebRequest : IDisposable
    {
        internal readonly string url;
        volatile bool done;
        long status;
        string failure;

        internal UnityWebRequest(string url, DownloadHandler handler)
        {
            this.url = url;
            downloadHandler = handler;
        }

        public DownloadHandler downloadHandler { get; }
        public bool isDone { get { return done; } }
        public bool isHttpError { get { return done && status >= 400; } }
        public string error { get { return done ? failure : null; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Download.Start(url, (data, code, message) =>
            {
                status = code;
                failure = message;
                if (data != null)
                {
                    downloadHandler.Complete(data);
                }
                done = true;
            });
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>
        /// Empty here, unlike Unity, where Dispose releases the request and its download handler;
        /// nothing is cancelled, and a download already started still runs to its callback.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            this.request = request;
        }

        public override bool isDone { get { return request.isDone; } }
    }

    public class DownloadHandler
    {
        /// <summary>Set before the request reports done; null until then.</summary>
        internal void Complete(byte[] data)
        {
            this.data = data;
        }

        public byte[] data { get; private set; }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>Decodes the downloaded WAV or MP3 (told apart by the bytes) into a clip named after the file.</summary>
        public static AudioClip GetContent(UnityWebRequest www)
        {
            if (!www.isDone || www.error != null || www.downloadHandler.data == null)
            {
                Debug.LogError("Cannot create an AudioClip from " + www.url + ": " + (www.error ?? "nothing downloaded"));
                return null;
            }
            byte[] bytes = www.downloadHandler.data;
            string name = Path.GetFileNameWithoutExtension(Download.PathOf(www.url));
            try
            {
                if (bytes.Length >= 4 && Encoding.ASCII.GetString(bytes, 0, 4) == "RIFF")
                {
                    using (var reader = new WaveFileReader(new MemoryStream(bytes)))
                    {
                        ISampleProvider provider = reader.ToSampleProvider();
                        return Decode(name, reader.WaveFormat.Channels, reader.WaveFormat.SampleRate, provider.Read);
                    }
                }
                using (var mpeg = new MpegFile(new MemoryStream(bytes)))
                {
                    return Decode(name, mpeg.Channels, mpeg.SampleRate, mpeg.ReadSamples);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Cannot decode audio from " + www.url + ": " + e.Message);
                return null;
            }
        }

        static AudioClip Decode(string name, int channels, int frequency, Func<float[], int, int, int> read)
        {
            var samples = new List<float>();
            var buffer = new float[16384];
            int count;
            while ((count = read(buffer, 0, buffer.Length)) > 0)
            {
                samples.AddRange(new ArraySegment<float>(buffer, 0, count));
            }
            if (channels <= 0 || frequency <= 0 || samples.Count < channels)
            {
                throw new InvalidDataException("no audio frames found");
            }
            AudioClip clip = AudioClip.Create(name, samples.Count / channels, channels, frequency, false);
            clip.SetData(samples.ToArray(), 0);
            return clip;
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            // The audioType argument is ignored here, unlike Unity, which uses it to choose the
            // decoder; GetContent instead tells WAV by its RIFF bytes and hands anything else to
            // the MP3 decoder.
            return new UnityWebRequest(uri, new DownloadHandlerAudioClip());
        }
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        byte[] bytes;
        string failure;

        public WWW(string url)
        {
            Networking.Download.Start(url, (data, status, message) =>
            {
                bytes = data;
                failure = message;
                done = true;
            });
        }

        public string text { get { return done ? Networking.Download.Text(bytes) : ""; } }
        public string error { get { return done ? failure : null; } }
        public bool isDone { get { return done; } }
        public override bool keepWaiting { get { return !done; } }
        public void Dispose() { }
    }
}

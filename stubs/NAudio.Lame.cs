// Stand-in for the NAudio.Lame package (not served by the package registry): MP3 encoding through Debian's libmp3lame.
using System;
using System.IO;
using System.Runtime.InteropServices;
using NAudio.Wave;

namespace NAudio.Lame
{
    public enum LAMEPreset
    {
        /// <summary>Average bitrate 128 kbps.</summary>
        ABR_128
    }

    /// <summary>Encodes 16-bit PCM (mono or stereo, interleaved) written to it into an MP3 file.</summary>
    public class LameMP3FileWriter : Stream
    {
        private const string Lib = "libmp3lame.so.0";
        private const int VbrAbr = 3;

        private readonly FileStream file;
        private readonly int channels;
        private readonly int blockAlign;
        private readonly byte[] pending;
        private int pendingCount;
        private IntPtr lame;

        public LameMP3FileWriter(string outFileName, WaveFormat format, LAMEPreset quality)
        {
            if (format.BitsPerSample != 16 || format.Channels < 1 || format.Channels > 2)
            {
                throw new ArgumentException("Only 16-bit PCM, mono or stereo, is supported.", nameof(format));
            }
            channels = format.Channels;
            blockAlign = 2 * channels;
            pending = new byte[blockAlign];
            lame = lame_init();
            if (lame == IntPtr.Zero)
            {
                throw new InvalidOperationException("lame_init failed.");
            }
            lame_set_in_samplerate(lame, format.SampleRate);
            lame_set_num_channels(lame, channels);
            lame_set_VBR(lame, VbrAbr);
            lame_set_VBR_mean_bitrate_kbps(lame, 128);
            if (lame_init_params(lame) < 0)
            {
                lame_close(lame);
                lame = IntPtr.Zero;
                throw new InvalidOperationException("lame_init_params failed.");
            }
            file = new FileStream(outFileName, FileMode.Create, FileAccess.Write);
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            int total = pendingCount + count;
            int samples = total / blockAlign;
            byte[] data = new byte[total];
            Buffer.BlockCopy(pending, 0, data, 0, pendingCount);
            Buffer.BlockCopy(buffer, offset, data, pendingCount, count);
            pendingCount = total - samples * blockAlign;
            Buffer.BlockCopy(data, samples * blockAlign, pending, 0, pendingCount);
            if (samples == 0)
            {
                return;
            }
            short[] pcm = new short[samples * channels];
            Buffer.BlockCopy(data, 0, pcm, 0, samples * blockAlign);
            byte[] mp3 = new byte[samples + samples / 4 + 7200];
            int written = channels == 2
                ? lame_encode_buffer_interleaved(lame, pcm, samples, mp3, mp3.Length)
                : lame_encode_buffer(lame, pcm, pcm, samples, mp3, mp3.Length);
            if (written < 0)
            {
                throw new IOException("lame_encode_buffer failed: " + written);
            }
            file.Write(mp3, 0, written);
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (lame != IntPtr.Zero)
            {
                byte[] mp3 = new byte[7200];
                int written = lame_encode_flush(lame, mp3, mp3.Length);
                if (written > 0)
                {
                    file.Write(mp3, 0, written);
                }
                written = (int)(ulong)lame_get_lametag_frame(lame, mp3, (UIntPtr)mp3.Length);
                if (written > 0 && written <= mp3.Length)
                {
                    file.Seek(0, SeekOrigin.Begin);
                    file.Write(mp3, 0, written);
                }
                file.Dispose();
                lame_close(lame);
                lame = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }

        [DllImport(Lib)] private static extern IntPtr lame_init();
        [DllImport(Lib)] private static extern int lame_set_in_samplerate(IntPtr gfp, int rate);
        [DllImport(Lib)] private static extern int lame_set_num_channels(IntPtr gfp, int channels);
        [DllImport(Lib)] private static extern int lame_set_VBR(IntPtr gfp, int mode);
        [DllImport(Lib)] private static extern int lame_set_VBR_mean_bitrate_kbps(IntPtr gfp, int kbps);
        [DllImport(Lib)] private static extern int lame_init_params(IntPtr gfp);
        [DllImport(Lib)] private static extern int lame_encode_buffer_interleaved(IntPtr gfp, short[] pcm, int samples, byte[] mp3buf, int size);
        [DllImport(Lib)] private static extern int lame_encode_buffer(IntPtr gfp, short[] left, short[] right, int samples, byte[] mp3buf, int size);
        [DllImport(Lib)] private static extern int lame_encode_flush(IntPtr gfp, byte[] mp3buf, int size);
        [DllImport(Lib)] private static extern UIntPtr lame_get_lametag_frame(IntPtr gfp, byte[] buffer, UIntPtr size);
        [DllImport(Lib)] private static extern int lame_close(IntPtr gfp);
    }
}

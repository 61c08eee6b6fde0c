// Stand-in for LibSndFile (the .NET binding of libsndfile): reads WAV and writes 16-bit PCM AIFF, NAudio's WaveFileReader and AiffFileWriter doing the work.
using System;
using System.IO;
using NAudio.Wave;

namespace LibSndFile
{
    public class SndFileException : Exception
    {
        public SndFileException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Format holds a container type and a sample encoding OR-ed together, as libsndfile numbers
    /// them (0x010000 WAV, 0x020000 AIFF; 0x0002 16-bit PCM...). It is 0 to open a file for reading.
    /// </summary>
    public class SndFileInfo
    {
        public int Channels { get; set; }
        public int SamplesPerSecond { get; set; }
        public int Format { get; set; }
    }

    /// <summary>
    /// Opened for reading when the info's Format is 0 (the info is then filled from the file), else
    /// for writing in that format. Counts of items are samples over all channels.
    /// </summary>
    public class SndFile : IDisposable
    {
        private const int FormatWav = 0x010000;
        private const int FormatAiff = 0x020000;
        private const int FormatTypeMask = 0x0FFF0000;
        private const int FormatSubMask = 0x0000FFFF;
        private const int FormatPcm16 = 0x0002;
        private const int FormatPcm24 = 0x0003;
        private const int FormatPcm32 = 0x0004;
        private const int FormatPcmU8 = 0x0005;
        private const int FormatFloat = 0x0006;

        private readonly WaveFileReader _reader;
        private readonly ISampleProvider _samples;
        private readonly AiffFileWriter _writer;
        private readonly int _channels;
        private float[] _readBuffer = new float[0];

        public SndFile(Stream stream, SndFileInfo info)
        {
            if (info.Format == 0)
            {
                try
                {
                    _reader = new WaveFileReader(stream);
                    _samples = _reader.ToSampleProvider();
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidDataException || e is EndOfStreamException)
                {
                    throw new SndFileException("Format not recognised: " + e.Message);
                }

                WaveFormat format = _reader.WaveFormat;
                int encoding = format.Encoding == WaveFormatEncoding.IeeeFloat ? FormatFloat
                    : format.BitsPerSample == 8 ? FormatPcmU8
                    : format.BitsPerSample == 24 ? FormatPcm24
                    : format.BitsPerSample == 32 ? FormatPcm32
                    : FormatPcm16;

                _channels = format.Channels;
                info.Channels = format.Channels;
                info.SamplesPerSecond = format.SampleRate;
                info.Format = FormatWav | encoding;
            }
            else
            {
                if ((info.Format & FormatTypeMask) != FormatAiff || (info.Format & FormatSubMask) != FormatPcm16)
                {
                    throw new SndFileException("Format not supported: only 16-bit PCM AIFF is written");
                }
                if (info.Channels < 1 || info.SamplesPerSecond < 1)
                {
                    throw new SndFileException("Bad channel count or sample rate");
                }

                _channels = info.Channels;
                _writer = new AiffFileWriter(stream, new WaveFormat(info.SamplesPerSecond, 16, info.Channels));
            }
        }

        /// <summary>
        /// Reads up to count items (whole frames only) converted to 16-bit; returns the number read,
        /// 0 at the end.
        /// </summary>
        public int Read(short[] buffer, Type itemType, int count)
        {
            if (_samples == null)
            {
                throw new SndFileException("File not open for reading");
            }
            if (itemType != typeof(short))
            {
                throw new ArgumentException("Only short items are read", "itemType");
            }

            count = Math.Min(count, buffer.Length) / _channels * _channels;
            if (_readBuffer.Length < count)
            {
                _readBuffer = new float[count];
            }

            int read = _samples.Read(_readBuffer, 0, count);
            for (int i = 0; i < read; i++)
            {
                buffer[i] = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(_readBuffer[i] * 32768f)));
            }

            return read;
        }

        public void Write(short[] buffer, int count)
        {
            if (_writer == null)
            {
                throw new SndFileException("File not open for writing");
            }
            if (count % _channels != 0)
            {
                throw new SndFileException("Attempt to write a non-integer number of channels.");
            }

            _writer.WriteSamples(buffer, 0, count);
        }

        /// <summary>Finishes the written file's header; the streams are the caller's to close.</summary>
        public void Dispose()
        {
            if (_writer != null)
            {
                _writer.Dispose();
            }
            if (_reader != null)
            {
                _reader.Dispose();
            }
        }
    }
}

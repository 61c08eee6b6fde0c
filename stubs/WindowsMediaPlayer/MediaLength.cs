// Part of the stand-in for AxWMPLib.AxWindowsMediaPlayer: reads the real playing time of an MP3, WAV or AIFF file.
using System;
using System.IO;
using System.Text;
using NAudio.Wave;

namespace AxWMPLib
{
    internal static class MediaLength
    {
        /// <summary>Seconds; InvalidDataException when the file holds no audio it knows.</summary>
        public static double ReadSeconds(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                byte[] head = new byte[4];
                string magic = stream.Read(head, 0, 4) == 4 ? Encoding.ASCII.GetString(head) : "";
                stream.Position = 0;

                try
                {
                    if (magic == "RIFF")
                    {
                        using (WaveFileReader reader = new WaveFileReader(stream))
                        {
                            return reader.TotalTime.TotalSeconds;
                        }
                    }
                    if (magic == "FORM")
                    {
                        using (AiffFileReader reader = new AiffFileReader(stream))
                        {
                            return reader.TotalTime.TotalSeconds;
                        }
                    }
                }
                catch (FormatException e)
                {
                    throw new InvalidDataException(e.Message, e);
                }

                return Mp3Seconds(stream);
            }
        }

        /// <summary>Adds up the samples of every MPEG audio frame after any ID3v2 tag.</summary>
        private static double Mp3Seconds(Stream stream)
        {
            Id3v2Tag.ReadTag(stream);

            double seconds = 0;
            int frames = 0;
            try
            {
                Mp3Frame frame;
                while ((frame = Mp3Frame.LoadFromStream(stream, false)) != null)
                {
                    seconds += (double)frame.SampleCount / frame.SampleRate;
                    frames++;
                }
            }
            catch (EndOfStreamException)
            {
                // A cut-off last frame ends the count.
            }

            if (frames == 0)
            {
                throw new InvalidDataException("No audio frames found");
            }

            return seconds;
        }
    }
}

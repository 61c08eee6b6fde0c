/*
 * Wraps audio file work behind IAudioService. It remembers a local file path, reads that file's
 * length as MP3, and cuts a centred clip from it that Media Foundation encodes to MP3. Separately,
 * it rewrites an input file as AIFF through libsndfile. SetLocalFile must be called before
 * GetDuration or ExtractAudioSnippetFromMiddle, which both read LocalFilePath; ConvertWavToAiff
 * takes its own paths and uses no shared state.
 */
using System;
using System.Linq;
using Core.Audio;
using LibSndFile;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using NAudio.Wave;
using NAudio.MediaFoundation;
using NAudio.Wave.SampleProviders;

namespace Sollavan
{
    public class WinAudioService : IAudioService
    {
        public string LocalFilePath { get; private set; }

        /// <summary>
        /// Stores the path without checking it and always returns true; whether the file exists is
        /// only checked later by the readers.
        /// </summary>
        public bool SetLocalFile(string filepath)
        {
            LocalFilePath = filepath;
            return true;
        }


        public void ConvertWavToAiff(string sourcePath, string targetPath)
        {
            var sndInfo = new SndFileInfo();
            var inStream = File.OpenRead(sourcePath);
            var inputFile = new SndFile(inStream, sndInfo);

            // The output keeps the input's channel count and sample rate, taken from sndInfo after
            // opening the input.
            var outputSndInfo = new SndFileInfo
            {
                Channels = sndInfo.Channels,
                SamplesPerSecond = sndInfo.SamplesPerSecond,
                // AIFF container, 16-bit PCM
                Format = 131074,
            };

            var outputStream = File.Create(targetPath);
            var sndFile = new SndFile(outputStream, outputSndInfo);

            // Copies in blocks of 512 shorts; the last block may be partial, so only the count
            // Read returns is written.
            var data = new short[512];
            while (true)
            {
                // NOTE: this *MUST* capture the return value of Read().
                // If you just pass it directly to New.Write() calls it will
                // not use the correct number of channels.  read with multiple channels
                // seems to mangle the count
                var samples = inputFile.Read(data, typeof(short), data.Length);
                // A count of zero or less means the input is exhausted.
                if (samples <= 0)
                {
                    break;
                }

                try
                {
                    sndFile.Write(data, samples);
                }
                catch (SndFileException ex)
                {
                    // Only this channel-count error lets the loop continue; any other
                    // SndFileException propagates to the caller.
                    if (!ex.Message.Contains("Attempt to write a non-integer number of channels"))
                    {
                        throw;
                    }
                }
            }

            // Each SndFile is disposed before the stream under it is closed.
            sndFile.Dispose();
            inputFile.Dispose();

            outputStream.Close();
            inStream.Close();
        }

        public bool ExtractAudioSnippetFromMiddle(string pathToTargetAudioFile, int maxDurationInSeconds)
        {
            // Returns false when the local file is missing, the target path is blank, or the track
            // is not longer than the limit.
            if (File.Exists(this.LocalFilePath) && !string.IsNullOrWhiteSpace(pathToTargetAudioFile))
            {

                var duration = this.GetDuration();
                if (duration.TotalSeconds > maxDurationInSeconds)
                {
                    // Start offset that centres the clip: a 300 s track with a 30 s limit starts
                    // at (300-30)/2 = 135 s and ends at 165 s. The int cast below drops fractional
                    // seconds.
                    var middleOfTrack = (duration.TotalSeconds - maxDurationInSeconds) / 2;

                    var middleSpan = new System.TimeSpan(0, 0, (int)middleOfTrack);

                    using (var reader = new AudioFileReader(this.LocalFilePath))
                    {
                        var offsetProvider = new OffsetSampleProvider(reader);
                        offsetProvider.SkipOver = middleSpan;
                        offsetProvider.Take = System.TimeSpan.FromSeconds(maxDurationInSeconds);

                        // Media Foundation is started just around the encode and shut down right
                        // after it.
                        MediaFoundationApi.Startup();

                        MediaFoundationEncoder.SelectMediaType(AudioSubtypes.MFAudioFormat_MP3, offsetProvider.WaveFormat, 0);
                        // Encodes only the skip/take window, at a bitrate of 192000 bits per
                        // second.
                        MediaFoundationEncoder.EncodeToMp3(offsetProvider.ToWaveProvider(), pathToTargetAudioFile, 192000);

                        MediaFoundationApi.Shutdown();
                    };
                    return true;
                }
            }
            return false;
        }



        public TimeSpan GetDuration()
        {
            // A missing file yields a zero TimeSpan, so for any non-negative limit the extraction
            // check sees no excess duration.
            if (File.Exists(this.LocalFilePath))
            {     
                // Reads the file as MP3 regardless of its extension.
                using (var reader = new Mp3FileReader(this.LocalFilePath))
                {
                    return reader.TotalTime;
                }
            }

            return new TimeSpan();
        }


    }
}

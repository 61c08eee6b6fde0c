/*
 * Audio file contract: converting WAV to AIFF, cutting a snippet from a file's middle, setting a
 * local file, and reading a duration.
 */
using System;

namespace Core.Audio
{
    public interface IAudioService
    {
        void ConvertWavToAiff(string sourcePath, string targetPath);
        bool ExtractAudioSnippetFromMiddle(string pathToTargetAudioFile, Int32 durationInSeconds);
        bool SetLocalFile(string filepath);
        TimeSpan GetDuration();
    }
}

/*
 * Music formats a track data source treats as valid.
 */
namespace Core.TrackDatasourceConfiguration
{
    public enum ValidMusicFormat
    {
        MpThree256,
        MpThree128,
        MpThree512,
        Wav,
        Aiff,
        Stem
    }
}

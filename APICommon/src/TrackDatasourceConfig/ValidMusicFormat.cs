/*
 * Numbers follow declaration order rather than bitrate; for example, MpThree512 is 2.
 */
namespace APICommon.TrackDatasourceConfig
{
    public enum ValidMusicFormat
    {
        MpThree256 = 0,
        MpThree128 = 1,
        MpThree512 = 2,
        Wav = 3,
        Aiff = 4,
        StemLossy = 5,
        StemLossless = 6,
        Flac = 7
    }
}

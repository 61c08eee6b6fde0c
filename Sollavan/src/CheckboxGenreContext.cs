namespace Sollavan
{
    /// <summary>
    /// Tag of a genre check box in SourcesGUI: the source it belongs to and the genre name as the
    /// source knows it.
    /// </summary>
    public class CheckboxGenreContext
    {
        public readonly string SelectedDatasourceName;
        public readonly string SelectedGenreName;

        public CheckboxGenreContext(string datasourceName, string genre)
        {
            SelectedDatasourceName = datasourceName;
            SelectedGenreName = genre;
        }
    }
}

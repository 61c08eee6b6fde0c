/*
 * Holds an array of long IDs alongside int next and previous cursor fields.
 */
namespace APICommon
{
    public class TwitterIdsResult
    {
        public long[] ids;
        public int    next_cursor;
        public int    previous_cursor;
    }
}

/*
 * Holds a cached object with the local time it was stored, which MemoryCache compares against its
 * 60-minute lifetime.
 */
using System;

namespace Core
{
    public class MemoryCacheItem
    {
        public Object CacheItem;
        public DateTime CacheTime;

        public MemoryCacheItem(Object item)
        {
            CacheItem = item;
            CacheTime = DateTime.Now;
        }
    }
}

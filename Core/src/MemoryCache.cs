/*
 * Process-wide static cache that keeps each object for 60 minutes from when it was added; expired
 * entries are purged only when GetItemFromCache is called. For example, an item added at 10:00 is
 * dropped by the first lookup made after 11:00.
 */
using System;
using System.Collections.Generic;

namespace Core
{
    public class MemoryCache
    {
        private const int CacheLifetimeMinutes = 60;
        private static readonly Dictionary<string, MemoryCacheItem> MemoryCacheStore = new Dictionary<string, MemoryCacheItem>();

        /// <summary>
        /// Does not purge first, so it can report an entry older than 60 minutes that
        /// GetItemFromCache would then remove.
        /// </summary>
        public static bool ItemIsCached(string key)
        {
            return MemoryCacheStore.ContainsKey(key);
        }

        public static bool GetItemFromCache(string key, out object item)
        {
            RemoveExpiredItems();

            if (MemoryCacheStore.ContainsKey(key))
            {
                item = MemoryCacheStore[key].CacheItem;
                return true;
            }
            else
            {
                item = null;
                return false;
            }
        }

        public static object AddItemToCache(string key, object item)
        {
            // Removing first lets a duplicate key replace the old entry and restart its lifetime
            // instead of making Dictionary.Add throw.
            RemoveItemFromCache(key);

            MemoryCacheStore.Add(key, new MemoryCacheItem(item));

            return item;
        }

        private static void RemoveExpiredItems()
        {
            // Keys are gathered before removal because changing the dictionary while enumerating
            // Keys would throw.
            List<string> keysToRemove = new List<string>();

            foreach (string key in MemoryCacheStore.Keys)
            {
                if (MemoryCacheStore[key].CacheTime.AddMinutes(CacheLifetimeMinutes) < DateTime.Now)
                {
                    keysToRemove.Add(key);
                }
            }

            foreach(string key in keysToRemove)
            {
                RemoveItemFromCache(key);
            }
        }

        private static void RemoveItemFromCache(string key)
        {
            if (MemoryCacheStore.ContainsKey(key))
                MemoryCacheStore.Remove(key);
        }
    }
}

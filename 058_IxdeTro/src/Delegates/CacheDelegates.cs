using System;
using System.Collections.Generic;
using Microsoft.Extensions.Caching.Memory;
using IxdeTro.SignHashHelper.Hash;

namespace IxdeTro.Delegates;

/// <summary>Callbacks of the memory cache that holds the block hashes.</summary>
internal static class CacheDelegates
{
    /// <summary>Releases the hash state of an entry that left the cache.</summary>
    public static void OnRemovalCallBack(object key, object value, EvictionReason reason, object state)
    {
        if (value is KeyValuePair<int, IncrementalHash> pair)
            pair.Value?.Dispose();
    }
}

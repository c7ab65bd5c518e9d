/*
 * Memoises EntityMetadata per entity type behind one lock, so callers share a single instance per
 * type.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Web.Entity.Internal
{
    internal static class EntityMetadataCache
    {
        private static readonly Dictionary<Type, EntityMetadata> cache = new Dictionary<Type, EntityMetadata>();

        public static EntityMetadata GetEntityMetadata(Type entityType)
        {
            lock (cache)
            {
                EntityMetadata metadata;
                if (!cache.TryGetValue(entityType, out metadata))
                {
                    // If the constructor throws, nothing is cached and the next call tries again.
                    metadata = new EntityMetadata(entityType);
                    cache.Add(entityType, metadata);
                }
                return metadata;
            }
        }
    }
}

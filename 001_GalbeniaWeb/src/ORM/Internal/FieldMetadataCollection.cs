/*
 * A plain List of FieldMetadata that adds no members of its own.
 */
using System.Collections.Generic;

namespace Galbenia.Web.ORM.Internal
{
    internal sealed class FieldMetadataCollection : List<FieldMetadata>
    {
    }
}

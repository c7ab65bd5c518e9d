namespace Galbenia.Collections
{
    /// <summary>An entity whose values are read and written by name (through IHashEntityValueAccesser).</summary>
    public partial class HashEntity
    {
    }
}

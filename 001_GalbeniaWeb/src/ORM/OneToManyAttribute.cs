/*
 * Attribute that marks a one-to-many field by the key naming its detail records.
 */
using System;

namespace Galbenia.Web.ORM
{
    public sealed class OneToManyAttribute : FieldAttribute
    {
        #region fields
        private string detailKey;
        #endregion

        #region construct
        /// <summary>
        /// Passes null to the base FieldAttribute constructor, so no field name is given; a null or
        /// empty detailKey throws ArgumentNullException.
        /// </summary>
        public OneToManyAttribute(string detailKey) : base(null)
        {
            if (string.IsNullOrEmpty(detailKey))
            {
                throw new ArgumentNullException("detailKey");
            }

            this.detailKey = detailKey;
        }
        #endregion

        public string DetailKey
        {
            get
            {
                return detailKey;
            }
        }
    }
}

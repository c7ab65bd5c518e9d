/*
 * Groups one expandable column's Name with its parallel lists of captions, data fields and report
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>A column the grid expands into several: their captions and fields.</summary>
    public partial class ColumnExpandInfo
    {
        /// <summary>
        /// All three lists start empty, so callers can add at once; the public setters can still
        /// replace them.
        /// </summary>
        public ColumnExpandInfo()
        {
            Captions = new List<string>();
            DataFields = new List<string>();
            ReportFields = new List<string>();
        }

        public string Name { get; set; }
        public IList<string> Captions { get; set; }
        public IList<string> DataFields { get; set; }
        public IList<string> ReportFields { get; set; }
    }
}

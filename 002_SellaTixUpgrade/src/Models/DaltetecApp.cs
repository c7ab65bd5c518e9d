/*
 * Describes one hosted web application by pool name, app name, physical path and virtual directory
 * name. The comparer matches records on the first three of these and ignores the virtual directory
 * name.
 */
using System;
using System.Collections.Generic;

namespace SellaTix.Upgrade.Models
{
    internal class DaltetecApp
    {
        public string AppPoolName { get; set; }
        public string WebAppName { get; set; }
        public string DirectoryPath { get; set; }
        public string VirDirName { get; set; }
    }

    internal class DaltetecAppComparer : IEqualityComparer<DaltetecApp>
    {
        public bool Equals(DaltetecApp x, DaltetecApp y)
        {
            // Two nulls are equal, and a null is never equal to a non-null record.
            if (x == null && y == null)
                return true;
            else if (x == null || y == null)
                return false;
            else if (string.Equals(x.AppPoolName, y.AppPoolName) && object.Equals(x.WebAppName, y.WebAppName) && string.Equals(x.DirectoryPath, y.DirectoryPath))
                return true;
            else
                return false;
        }

        public int GetHashCode(DaltetecApp obj)
        {
            // The hash is built from the same three fields as Equals, so equal records hash alike.
            // A null record hashes like one whose fields are all empty, because Format writes null
            // arguments as empty text.
            return (string.Format("{0}{1}{2}", obj?.AppPoolName, obj?.WebAppName, obj?.DirectoryPath)).GetHashCode();
        }
    }
}

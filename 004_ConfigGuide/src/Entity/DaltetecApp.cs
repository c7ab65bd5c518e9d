/*
 * Plain holder for an app pool name, web application name, directory path and virtual directory
 * name.
 */
namespace ConfigGuide.Entity
{
    class DaltetecApp
    {
        public  string AppPoolName { get; set; }
        public string WebAppName { get; set; }
        public string DirectoryPath { get; set; }
        public string VirDirName { get; set; }
    }
}

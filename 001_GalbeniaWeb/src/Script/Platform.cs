/*
 * Registers the built-in tag libraries and preloads resource assemblies once, in the static
 * constructor, and offers library lookup and path-map registration on top of them.
 */
using System;
using System.Collections;
using Galbenia.Web.Configuration;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script.Content;
using Galbenia.Web.Script.Core;
using Galbenia.Web.Script.Doc;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 平台类。
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// Runs before the first use of any Platform member; Init is empty, so calling it only
        /// triggers this.
        /// </summary>
        static Platform()
        {
            TagLibrary.Register("Galbenia.Core", new CoreTagLibrary());
            TagLibrary.Register("Galbenia.UI", new UITagLibrary());
            TagLibrary.Register("Galbenia.Content", new ContentTagLibrary());
            TagLibrary.Register("Galbenia.Doc", new DocTagLibrary());

            ResourceHandler.PreloadAssembly("Galbenia.V5");
            ResourceHandler.PreloadAssembly("Galbenia.Web.Framework");
        }

        /// <summary>
        /// 引用这个方法来确保类的静态构造函数运行。
        /// </summary>
        public static void Init()
        {
             
        }

        public static TagLibrary GetTagLibrary(string namespaceURI)
        {
            // Turns a missing library into an exception instead of returning null.
            TagLibrary tagLibrary = TagLibrary.GetTagLibrary(namespaceURI);
            if (tagLibrary == null)
            {
                throw new InvalidOperationException("找不到标签库 " + namespaceURI);
            }
            return tagLibrary;
        }

        public static void RegisterPathMap(string pathName, string assemblyName)
        {
            if(string.IsNullOrEmpty(pathName))
                throw new ArgumentNullException("pathName");
            if(string.IsNullOrEmpty(assemblyName))
                throw new ArgumentNullException("assemblyName");
            
            Hashtable pathMap = GalbeniaWebSection.ApplicationSettings.PathMap;
            // Adds to the table ApplicationSettings built from configuration, so a name already
            // configured, or the built-in _Sys, cannot be registered again; the name is stored as
            // given, with no leading slash removed.
            if(pathMap.ContainsKey(pathName))
            {
                throw new InvalidOperationException(
                    string.Format("{0} 已经注册为 {1}", pathName, pathMap[pathName]));
            }

            pathMap[pathName] = assemblyName;
        }
    }

}

/*
 * Maps the galbenia.web configuration section onto typed elements and flattens it into static
 * application settings. GalbeniaWebSection declares its five child properties in one static
 * property collection, and each getter reads the base indexer with the matching
 * ConfigurationProperty. PathCollection holds path entries keyed by their Name.
 * ApplicationSettings reads the section through WebConfigurationManager in its static constructor,
 * normalises the values and caches them in static fields, so later changes to the section objects
 * are not seen through its properties. Platform.RegisterPathMap writes into the same PathMap
 * table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

namespace Galbenia.Web.Configuration
{
	/// <summary>
	/// 子路径集合。
	/// </summary>
	public class PathCollection : ConfigurationElementCollection
	{
		/// <summary>
		/// Returned by Properties, so the collection element declares no attributes of its own;
		/// only its child entries carry data.
		/// </summary>
		private static readonly ConfigurationPropertyCollection _properties =
			new ConfigurationPropertyCollection();

		public PathCollection()
			: base()
		{
		}

		/// <summary>
		/// Positional access; the setter replaces an entry by removing whatever sits at the index
		/// and then inserting the new element at that same position.
		/// </summary>
		public PathInfo this[int index]
		{
			get
			{
				return (PathInfo) BaseGet(index);
			}
			set
			{
				if (BaseGet(index) != null)
				{
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		public void Add(PathInfo subPath)												
		{																
			BaseAdd(subPath);											
		}																
																	
		/// <summary>
		/// Looks the entry up by its key, the Name from GetElementKey, so the entry stored under
		/// that Name is removed whether or not it is the same instance.
		/// </summary>
		public void Remove(PathInfo subPath)											
		{																
			BaseRemove(GetElementKey(subPath));									
		}																
																		
		public void Clear()											
		{																
			BaseClear();												
		}

		protected override System.Configuration.ConfigurationElement CreateNewElement()
		{
			return new PathInfo();
		}

		/// <summary>
		/// Entries are keyed by Name, so Name is what identifies an entry for Remove and for the
		/// base collection's lookups.
		/// </summary>
		protected override object GetElementKey(System.Configuration.ConfigurationElement element)
		{
			return ((PathInfo) element).Name;
		}

		protected override System.Configuration.ConfigurationPropertyCollection Properties
		{
			get
			{
				return _properties;
			}
		}
	}

	/// <summary>
	/// 根配置节。
	/// </summary>
	public sealed class GalbeniaWebSection : ConfigurationSection
	{
		private static readonly ConfigurationProperty _propResourceHandler
			= new ConfigurationProperty("resourceHandler", typeof(ResourceHandlerSection),
			                            null);

		private static readonly ConfigurationProperty _propPages
			= new ConfigurationProperty("pages", typeof(Pages),
			                            null);

		private static readonly ConfigurationProperty _propAssemblies
			= new ConfigurationProperty("assemblies", typeof(AssemblyCollection), null,
			                            ConfigurationPropertyOptions.IsDefaultCollection);

		private static readonly ConfigurationProperty _propPathMap
			= new ConfigurationProperty("pathMap", typeof(PathCollection), null,
			                            ConfigurationPropertyOptions.IsDefaultCollection);

        private static readonly ConfigurationProperty _propPanelStyles
              = new ConfigurationProperty("panelStyles", typeof(PanelStyleCollection), null,
                                          ConfigurationPropertyOptions.IsDefaultCollection);

		/// <summary>
		/// Built once when the type is initialised; Properties hands this same collection to the
		/// configuration system for every section instance.
		/// </summary>
		private static ConfigurationPropertyCollection _properties = BuildProperties();


		private static ConfigurationPropertyCollection BuildProperties()
		{
			return new ConfigurationPropertyCollection
				{
					_propResourceHandler,
					_propPages, 
					_propAssemblies,
					_propPathMap,                   
                    _propPanelStyles
				};
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get
			{
				return _properties;
			}
		}

		[ConfigurationProperty("resourceHandler")]
		public ResourceHandlerSection ResourceHandler
		{
			get
			{
				return (ResourceHandlerSection) base[_propResourceHandler];
			}
		}

		[ConfigurationProperty("pages")]
		public Pages Pages
		{
			get
			{
				return (Pages) base[_propPages];
			}
		}
		
		[ConfigurationProperty("assemblies")]
		public AssemblyCollection Assemblies
		{
			get
			{
				return (AssemblyCollection) base[_propAssemblies];
			}
		}
		
		[ConfigurationProperty("pathMap")]
		public PathCollection PathMap
		{
			get
			{
				return (PathCollection) base[_propPathMap];
			}
		}

        /// <summary>
        /// Reads through _propPanelStyles, whose element name is panelStyles.
        /// </summary>
        [ConfigurationProperty("_propPanelStyles")]
        public PanelStyleCollection PanelStyles
        {
            get
            {
                return (PanelStyleCollection)base[_propPanelStyles];
            }
        }

		#region 嵌套类型 ApplicationSettings

		/// <summary>
		/// Settings read once from the galbenia.web section by the static constructor. When the
		/// section is missing, every value keeps its field default: compression on, no skin name,
		/// gb2312 encoding and null maps.
		/// </summary>
		public static class ApplicationSettings
		{
			/// <summary>
			/// 是否启用压缩。
			/// </summary>
			public static bool EnableCompression
			{
				get
				{
					return enableCompression;
				}
			}
			
			/// <summary>
			/// 是否启用调试。
			/// </summary>
			public static bool EnableDebugJs
			{
				get
				{
					return enableDebugJs;
				}
			}

			/// <summary>
			/// 是否是单元测试 web.config
			/// </summary>
			public static bool IsWebUnitAssembly
			{
				get
				{
					return webUnit;
				}
			}

			/// <summary>
			/// 获取脚本与模板的程序集名。
			/// </summary>
			public static string PagesAssembly
			{
				get
				{
					return pagesAssembly;
				}
			}

			/// <summary>
			/// 缺省皮肤名。
			/// </summary>
			public static string DefaultSkinName
			{
				get
				{
					return defaultSkinName;
				}
			}

			/// <summary>
			/// 缺省编码名。
			/// </summary>
			public static string DefaultEncodingName
			{
				get
				{
					return defaultEncodingName;
				}
			}

            /// <summary>
            /// Default skin name for V5 pages; falls back to DarkGreen when the section gives none,
            /// and stays null when the section is absent.
            /// </summary>
            public static string DefaultV5SkinName
            {
                get
                {
                    return defaultV5SkinName;
                }
            }

			/// <summary>
			/// 子程序集映射。
			/// </summary>
			public static Hashtable AssemblyResourcePaths
			{
				get
				{
					return assemblyResourcePaths;
				}
			}

			/// <summary>
			/// 程序集名映射。
			/// </summary>
			public static Hashtable PathMap
			{
				get
				{
					return pathMap;
				}
			}

			/// <summary>
			/// 获取附加的 CSS 列表。
			/// </summary>
			public static IList<string> AdditionalCssList
			{
				get
				{
					return additionalCssList;
				}
			}

			/// <summary>
			/// Looked up again on every read; the static constructor treats a null result as a
			/// missing section.
			/// </summary>
			internal static GalbeniaWebSection Section
			{
				get
				{
					return (GalbeniaWebSection) System.Web.Configuration.WebConfigurationManager.GetSection("galbenia.web");
				}
			}

			private static string pagesAssembly = null;

			//   key: asmName
			//   val: resPath
			private static Hashtable assemblyResourcePaths = null;

			//   key: childPath
			//   val: asmName
			private static Hashtable pathMap = null;
			/// <summary>
			/// Overwritten by the resourceHandler setting whenever the section exists; stays true
			/// otherwise.
			/// </summary>
			private static bool enableCompression = true;
			private static bool enableDebugJs = false; 
			private static bool webUnit = false;
			private static IList<string> additionalCssList = null;

			private static string defaultSkinName;
			private static string defaultEncodingName = "gb2312";
            private static string defaultV5SkinName;
            /// <summary>
            /// Runs once, on first access to any ApplicationSettings member, so configuration must
            /// be in place before then; the values are not reloaded afterwards.
            /// </summary>
            static ApplicationSettings()
			{
				GalbeniaWebSection section = Section;
				if (section != null)
				{
					enableDebugJs = section.Pages.EnableDebugJs;
					webUnit = section.Pages.WebUnit;
					pagesAssembly = section.Pages.Assembly;
				    defaultSkinName = section.Pages.DefaultSkinName;
					// Empty or missing attributes fall back to fixed names, so with a section
					// present the three name settings are never null or empty: an absent
					// defaultSkinName, for example, yields liquidSky.
					if (string.IsNullOrEmpty(defaultSkinName))
					    defaultSkinName = "liquidSky";

				    defaultEncodingName = section.Pages.DefaultEncodingName;
					if (string.IsNullOrEmpty(defaultEncodingName))
					    defaultEncodingName = "gb2312";


				    defaultV5SkinName = section.Pages.DefaultV5SkinName;
                    if (string.IsNullOrEmpty(defaultV5SkinName))
					    defaultV5SkinName = "DarkGreen";

                    // 设置子程序集
					foreach (AssemblyInfo asmInfo in section.Assemblies)
					{
						// The table is created on the first assembly entry, so
						// AssemblyResourcePaths stays null when no assemblies are listed; a
						// repeated assembly name keeps the last resource path.
						if (assemblyResourcePaths == null)
						{
							assemblyResourcePaths = new Hashtable();
						}
						assemblyResourcePaths[asmInfo.Assembly] = asmInfo.ResourcePath;
					}

					// 设置压缩
					enableCompression = section.ResourceHandler.EnableCompression;

					// 设置映射
					pathMap = new Hashtable();
					// Unlike the assembly table, this map always exists when the section is
					// present, even with no entries; after the loop _Sys is set to Galbenia.Web,
					// replacing any configured _Sys entry.
					foreach (PathInfo subPath in section.PathMap)
					{
						string childPath = subPath.Name;
						string asmName = subPath.Assembly;
						// Entries without an assembly are skipped.
						if (!string.IsNullOrEmpty(asmName))
						{
							// Only one leading slash is removed, so /Reports and Reports both land
							// under the key Reports, and a later entry with the same key
							// overwrites an earlier one.
							if (childPath.StartsWith("/"))
							{
								childPath = childPath.Substring(1);
							}
							pathMap[childPath] = asmName;
						}
					}
					// 内置模板映射
					pathMap["_Sys"] = "Galbenia.Web";

					// 加载附加的 CSS
					string sysCss = section.Pages.Css;
					// The css attribute is a comma-separated list; only the whole string is
					// trimmed, so " a.css, b.css " yields a.css and " b.css". Empty items, as in
					// "a.css,,b.css", are skipped, and the list stays null if no item is kept.
					if (!string.IsNullOrEmpty(sysCss))
					{
						sysCss = sysCss.Trim();
						string[] links = sysCss.Split(',');						
						foreach(string link in links)
						{
							if (!string.IsNullOrEmpty(link))
							{
								if (additionalCssList == null)
									additionalCssList = new List<string>();
								additionalCssList.Add(link);
							}
						}
					}
				}
			}
		}
		#endregion
	}
}

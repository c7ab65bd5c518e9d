/*
 * Configures StructureMap from Registry classes in the DataConfig assembly; constructing an
 * instance applies this to the global ObjectFactory container.
 */
using StructureMap;

namespace ConfigGuide
{
    class StructureMapBootstrapper
    {
        public StructureMapBootstrapper()
        {
            Bootstrap(ObjectFactory.Container);
        }
        /// <summary>
        /// Accepts any container, so it can be called without the constructor's global one.
        /// </summary>
        public static void Bootstrap(IContainer container)
        {
            container.Configure(x =>
            {
                x.Scan(a =>
                    {
                        // Scans only the DataConfig assembly and applies every Registry found
                        // there.
                        a.Assembly("DataConfig");
                        a.LookForRegistries();
                    });
            });
        }
    }
}

// Namespaces the files name in their usings without any of their types being used.
namespace EvdaTra.Common.Util { }
namespace EvdaTra.Log { }
namespace EvdaTra.Entity { }

// Stand-in for the application framework (Calnolin.Composition): an application's own MEF composition, a catalog and
// the container over it.
using System.ComponentModel.Composition.Hosting;

namespace Calnolin.Composition
{
    public class Stub
    {
        public Stub(bool isThreadSafe, bool disableSilentRejection)
        {
            var options = (isThreadSafe ? CompositionOptions.IsThreadSafe : CompositionOptions.Default)
                          | (disableSilentRejection ? CompositionOptions.DisableSilentRejection : CompositionOptions.Default);

            Catalog = new AggregateCatalog();
            Container = new CompositionContainer(Catalog, options);
        }

        public AggregateCatalog Catalog { get; }

        public CompositionContainer Container { get; }
    }
}

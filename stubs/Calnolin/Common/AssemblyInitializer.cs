// Stand-in for the application framework (Calnolin): code an assembly runs once FoundationComposition initializes it.
namespace Calnolin.Common
{
    public abstract class AssemblyInitializer
    {
        public abstract void Initialize();
    }
}

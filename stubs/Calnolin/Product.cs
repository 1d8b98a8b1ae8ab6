// Stand-in for the application framework (Calnolin): the running product's name and version.
using System;
using System.Reflection;

namespace Calnolin
{
    public class Product
    {
        private static readonly Lazy<Product> CurrentProduct = new Lazy<Product>(() => new Product(Assembly.GetEntryAssembly() ?? typeof(Product).Assembly));

        private Product(Assembly assembly)
        {
            Name = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? assembly.GetName().Name;
            Version = assembly.GetName().Version;
        }

        public static Product Current => CurrentProduct.Value;

        public string Name { get; }

        public Version Version { get; }
    }
}

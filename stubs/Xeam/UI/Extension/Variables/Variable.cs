// Stand-in for the installer host's variables (Xeam.UI.Extension.Variables): a named engine variable
// kept in the model as a string. The pages read enum values from it.
using System;
using Xeam.UI.Extension.ModelExtender;

namespace Xeam.UI.Extension.Variables
{
    public class Variable
    {
        public Variable(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The variable's value parsed as <typeparamref name="T"/>, or the default while it has none.
        /// </summary>
        public T GetValue<T>(InstallerModel model, T defaultValue) => model.Variables.TryGetValue(Name, out var value) ? (T)Enum.Parse(typeof(T), value) : defaultValue;

        public void SetValue(InstallerModel model, object value) => model.Variables[Name] = value.ToString();
    }
}

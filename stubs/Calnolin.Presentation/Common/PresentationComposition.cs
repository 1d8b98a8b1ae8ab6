// Stand-in for the application framework's WPF part (Calnolin.Presentation.Common): the editors that property
// grids may use, registered by the application.
using System;
using System.Collections.Generic;

namespace Calnolin.Presentation.Common
{
    public static class PresentationComposition
    {
        private static readonly HashSet<Type> PropertyGridEditors = new HashSet<Type>();

        public static void RegisterPropertyGridEditor(Type editorType)
        {
            lock (PropertyGridEditors)
            {
                PropertyGridEditors.Add(editorType ?? throw new ArgumentNullException(nameof(editorType)));
            }
        }
    }
}

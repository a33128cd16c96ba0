// Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput.PromptEntityOptions: the prompt and the classes that may be picked.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.EditorInput
{
    public class PromptEntityOptions
    {
        internal readonly List<Type> AllowedClasses = new List<Type>();

        public PromptEntityOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public void SetRejectMessage(string message)
        {
        }

        public void AddAllowedClass(Type type, bool exactMatch)
        {
            AllowedClasses.Add(type);
        }
    }
}

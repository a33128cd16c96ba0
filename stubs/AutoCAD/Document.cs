// Stand-in for AutoCAD's Document: a drawing held in memory, saved through its Database when
// closed with saving. SendStringToExecute runs the [CommandMethod] of that name from the loaded plug-ins.
using System;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        public Document(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        private DatabaseServices.Database database;
        private EditorInput.Editor editor;

        /// <summary>The drawing of the document; its file name is the document's name.</summary>
        public DatabaseServices.Database Database
        {
            get { return database ??= new DatabaseServices.Database(true, false); }
        }

        public EditorInput.Editor Editor
        {
            get { return editor ??= new EditorInput.Editor(Database); }
        }

        public DocumentLock LockDocument()
        {
            return new DocumentLock();
        }

        /// <summary>
        /// Saves the drawing to fileName (Database.SaveAs, so SaveComplete is raised), then closes the document.
        /// </summary>
        public void CloseAndSave(string fileName)
        {
            Database.SaveAs(fileName, Database.OriginalFileVersion);
            Application.DocumentManager.Close(this);
        }

        public void CloseAndDiscard()
        {
            Application.DocumentManager.Close(this);
        }

        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            foreach (string name in command.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                CommandRegistry.Run(name);
            }
        }
    }

    internal static class CommandRegistry
    {
        public static void Run(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (Type type in types)
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                    {
                        CommandMethodAttribute attr = method.GetCustomAttribute<CommandMethodAttribute>();
                        if (attr != null && string.Equals(attr.GlobalName, name, StringComparison.OrdinalIgnoreCase))
                        {
                            method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type), null);
                            return;
                        }
                    }
                }
            }
            throw new InvalidOperationException("Unknown command: " + name);
        }
    }
}

// Stand-in for AutoCAD's DocumentCollection: the open documents, held in memory; a drawing opened
// is read from its file into the document's Database.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();

        public DocumentCollection()
        {
            documents.Add(new Document("Drawing1.dwg"));
        }

        /// <summary>
        /// The active document is the last of the list; setting it moves that document to the end.
        /// </summary>
        public Document MdiActiveDocument
        {
            get { return documents.Count == 0 ? null : documents[documents.Count - 1]; }
            set
            {
                if (value != null && documents.Remove(value))
                {
                    documents.Add(value);
                }
            }
        }

        public int Count { get { return documents.Count; } }

        /// <summary>
        /// Opens the drawing file as a new active document, its Database read from the file.
        /// </summary>
        public Document Open(string fileName, bool forReadOnly = false)
        {
            Document document = new Document(fileName);
            document.Database.ReadDwgFile(fileName, DatabaseServices.FileOpenMode.OpenForReadAndAllShare, true, "");
            documents.Add(document);
            return document;
        }

        public event DocumentDestroyedEventHandler DocumentDestroyed;

        public IEnumerator GetEnumerator()
        {
            return documents.ToArray().GetEnumerator();
        }

        /// <summary>
        /// Removes a closed document and tells the listeners its file name.
        /// </summary>
        internal void Close(Document document)
        {
            if (documents.Remove(document) && DocumentDestroyed != null)
            {
                DocumentDestroyed(this, new DocumentDestroyedEventArgs(document.Name));
            }
        }
    }
}

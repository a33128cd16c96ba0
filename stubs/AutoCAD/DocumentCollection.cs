// Stand-in for AutoCAD's DocumentCollection: the open documents, held in memory.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentCollection
    {
        private readonly List<Document> documents = new List<Document>();

        public DocumentCollection()
        {
            documents.Add(new Document("Drawing1.dwg"));
        }

        public Document MdiActiveDocument { get { return documents.Count == 0 ? null : documents[documents.Count - 1]; } }

        public int Count { get { return documents.Count; } }

        /// <summary>
        /// Opens the drawing file as a new active document.
        /// </summary>
        public Document Open(string fileName, bool forReadOnly = false)
        {
            Document document = new Document(fileName);
            documents.Add(document);
            return document;
        }
    }
}

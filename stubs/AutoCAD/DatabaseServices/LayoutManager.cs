// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.LayoutManager: the layouts of the active
// drawing ("Model" and "布局1"); making a layout current makes its space the current space.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class LayoutManager
    {
        private readonly Database database;

        private LayoutManager(Database database)
        {
            this.database = database;
        }

        public static LayoutManager Current
        {
            get { return new LayoutManager(Application.DocumentManager.MdiActiveDocument.Database); }
        }

        public string CurrentLayout
        {
            get { return database.CurrentLayoutName; }
            set
            {
                Layout layout = (Layout)GetLayoutId(value).Target;
                if (layout == null)
                {
                    throw new ArgumentException("No layout " + value);
                }
                database.CurrentLayoutName = layout.LayoutName;
                database.SetCurrentSpace(((BlockTableRecord)layout.BlockTableRecordId.Target).Name);
            }
        }

        public ObjectId GetLayoutId(string layoutName)
        {
            // Layouts are not saved in the drawing file, so a read drawing has only these two;
            // AutoCAD reads the drawing's own layouts.
            Layout layout = database.Layouts.Find(l => string.Equals(l.LayoutName, layoutName, StringComparison.OrdinalIgnoreCase));
            return layout == null ? ObjectId.Null : layout.ObjectId;
        }
    }
}

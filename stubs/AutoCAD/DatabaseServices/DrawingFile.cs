// No part of the AutoCAD API: the stand-in's own drawing file, plain JSON in place of DWG,
// after the drawing's version as a DWG begins with it (the DwgVersion name the drawing was saved in;
// AC1018 for AC1800, the 2004 format).
// { "format": Format, "blocks": [ { "name", "extents"?, "path"?, "overlay"?, "entities": [...] } ] }:
// the block definitions, model and paper space; a block with a path is an external reference.
// An entity: { "type", "layer", ... } with tag, text, constant, position (AttributeDefinition),
// text, position (DBText), block, position, scale, rotation, attributes [{ tag, text }] (BlockReference).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class DrawingFile
    {
        private const string Format = "TorraLix CAD stand-in drawing";

        public static void Write(Database db, string fileName, DwgVersion version)
        {
            File.WriteAllText(fileName, (version == DwgVersion.AC1800 ? "AC1018" : version.ToString()) + Content(db));
        }

        /// <summary>What the drawing holds, as its file holds it after the version.</summary>
        public static string Content(Database db)
        {
            JsonArray blocks = new JsonArray();
            foreach (ObjectId id in (BlockTable)db.BlockTableId.Target)
            {
                BlockTableRecord record = (BlockTableRecord)id.Target;
                JsonObject block = new JsonObject { ["name"] = record.Name };
                if (record.Extents is Extents3d box)
                {
                    // Only X and Y of the extents are written, so a block's box reads back with Z
                    // 0, where a DWG keeps all three coordinates.
                    block["extents"] = new JsonArray(box.MinPoint.X, box.MinPoint.Y, box.MaxPoint.X, box.MaxPoint.Y);
                }
                if (record.IsFromExternalReference)
                {
                    block["path"] = record.PathName;
                    block["overlay"] = record.IsFromOverlayReference;
                }
                block["entities"] = new JsonArray(record.Cast<ObjectId>().Select(e => (JsonNode)WriteEntity((Entity)e.Target)).ToArray());
                blocks.Add(block);
            }
            JsonObject root = new JsonObject { ["format"] = Format, ["blocks"] = blocks };
            return root.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        /// <summary>
        /// Reads the file into db and returns the version it begins with; a file not in this form
        /// leaves db empty, and one without a version the plug-in names is taken as the newest.
        /// </summary>
        public static DwgVersion Read(Database db, string fileName)
        {
            string text = File.ReadAllText(fileName);
            DwgVersion version;
            if (text.StartsWith("AC1018"))
            {
                version = DwgVersion.AC1800;
            }
            else if (text.Length < 6 || !Enum.TryParse(text.Substring(0, 6), out version))
            {
                version = DwgVersion.AC1032;
            }
            JsonObject root;
            try
            {
                root = JsonNode.Parse(text.Substring(Math.Min(6, text.Length))) as JsonObject;
            }
            catch (JsonException)
            {
                return version;
            }
            if (root == null || (string)root["format"] != Format)
            {
                return version;
            }
            BlockTable table = (BlockTable)db.BlockTableId.Target;
            List<JsonObject> blocks = root["blocks"].AsArray().Cast<JsonObject>().ToList();
            foreach (JsonObject block in blocks)
            {
                string name = (string)block["name"];
                if (block["path"] != null)
                {
                    db.AddXref((string)block["path"], name, (bool)block["overlay"]);
                }
                else if (!table.Has(name))
                {
                    table.Add(new BlockTableRecord { Name = name });
                }
                if (block["extents"] is JsonArray e)
                {
                    ((BlockTableRecord)table[name].Target).Extents = new Extents3d(new Point3d((double)e[0], (double)e[1], 0), new Point3d((double)e[2], (double)e[3], 0));
                }
            }
            foreach (JsonObject block in blocks)
            {
                BlockTableRecord record = (BlockTableRecord)table[(string)block["name"]].Target;
                foreach (JsonObject entity in block["entities"].AsArray().Cast<JsonObject>())
                {
                    record.AppendEntity(ReadEntity(entity, table));
                }
            }
            return version;
        }

        private static JsonObject WriteEntity(Entity entity)
        {
            JsonObject e = new JsonObject { ["type"] = entity.GetType().Name, ["layer"] = entity.Layer };
            // An entity of any other type writes only its type and layer, so what else it holds is
            // not kept as it is in a DWG.
            switch (entity)
            {
                case AttributeDefinition d:
                    e["tag"] = d.Tag;
                    e["text"] = d.TextString;
                    e["constant"] = d.Constant;
                    e["position"] = Point(d.Position);
                    break;
                case DBText t:
                    e["text"] = t.TextString;
                    e["position"] = Point(t.Position);
                    break;
                case BlockReference r:
                    e["block"] = r.Name;
                    e["position"] = Point(r.Position);
                    e["scale"] = new JsonArray(r.ScaleFactors.X, r.ScaleFactors.Y, r.ScaleFactors.Z);
                    e["rotation"] = r.Rotation;
                    // Attribute references keep only their tag and text here; their position,
                    // layer and other properties, which a DWG keeps, are not written.
                    e["attributes"] = new JsonArray(r.AttributeCollection.Select(id => (AttributeReference)id.Target)
                        .Select(a => (JsonNode)new JsonObject { ["tag"] = a.Tag, ["text"] = a.TextString }).ToArray());
                    break;
            }
            return e;
        }

        private static Entity ReadEntity(JsonObject e, BlockTable table)
        {
            Entity entity;
            switch ((string)e["type"])
            {
                case nameof(AttributeDefinition):
                    entity = new AttributeDefinition { Tag = (string)e["tag"], TextString = (string)e["text"], Constant = (bool?)e["constant"] ?? false, Position = Point(e["position"]) };
                    break;
                case nameof(DBText):
                    entity = new DBText { TextString = (string)e["text"], Position = Point(e["position"]) };
                    break;
                // Any type but these two is read as a block reference from its block, position,
                // scale and rotation, where DWG reading keeps each entity's own class.
                default:
                    JsonArray s = e["scale"].AsArray();
                    BlockReference r = new BlockReference(Point(e["position"]), table[(string)e["block"]]) { ScaleFactors = new Scale3d((double)s[0], (double)s[1], (double)s[2]), Rotation = (double)e["rotation"] };
                    foreach (JsonObject a in e["attributes"].AsArray().Cast<JsonObject>())
                    {
                        r.AttributeCollection.AppendAttribute(new AttributeReference { Tag = (string)a["tag"], TextString = (string)a["text"] });
                    }
                    entity = r;
                    break;
            }
            entity.Layer = (string)e["layer"] ?? "0";
            return entity;
        }

        private static JsonArray Point(Point3d p)
        {
            return new JsonArray(p.X, p.Y, p.Z);
        }

        private static Point3d Point(JsonNode p)
        {
            return new Point3d((double)p[0], (double)p[1], (double)p[2]);
        }
    }
}

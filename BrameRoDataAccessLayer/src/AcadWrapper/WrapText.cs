/*
 * Converts AutoCAD text entities into framework Text objects and stamps text XData on write. The
 * overload taking exData reads an MText, and the one without reads a DBText. Write changes only
 * the XData array stored in exData; it never reads its two entity arguments.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using BridaNex;
using DrasaVan.DataAccessLayer;
using Framework = DrasaVan.DataAccessLayer.Framework;

namespace BrameRo.DataAccessLayer.AcadWrapper
{
    internal class WrapText : WrapEntity
    {
        public WrapText(Database db) : base(db)
        {
        }

        public override void Write(Framework.Entity txt, Entity entity, ref Dictionary<string, object> exData)
        {
            if (exData.ContainsKey(AcadEntityDataKeys.XData))
            {
                var xdata = (TypedValue[])exData[AcadEntityDataKeys.XData];
                // Array.Resize replaces the array, so the new one must be stored back into exData.
                // For example, a one-element array becomes three elements, with slots 1 and 2
                // filled below.
                if (xdata.GetLength(0) < 3)
                {
                    Array.Resize(ref xdata, 3);
                    exData[AcadEntityDataKeys.XData] = xdata;
                }


                // Slot 0 is left as supplied; only slots 1 and 2 are overwritten, even when the
                // array was already long enough.
                xdata[1] = new TypedValue(1000, "TEXT");
                xdata[2] = new TypedValue(1000, Helper.GetFileVersion());
            }
        }

        /// <summary>
        /// Wrap MText
        /// </summary>
        public override Framework.Entity Wrap(Dictionary<string, object> exData, Entity acadEntity)
        {
            // This cast throws if the entity is not an MText, so callers must pick this overload
            // only for MText.
            var txt = (MText)acadEntity;
            var wrapped = new Framework.Text(txt.Contents,
                new Framework.Point3D(txt.Location.X, txt.Location.Y, txt.Location.Z),
                new Framework.Vector(txt.Direction.X, txt.Direction.Y, txt.Direction.Z))
            {
                LayerName = txt.Layer,
                Allignment = AcadHelper.GetContentAlignment(txt.Attachment),
                Height = txt.TextHeight,
                IsTransparent = txt.BackgroundFill,
                Annotative = (Helper.AnnotativeStates)txt.Annotative,
                Rotation = txt.Rotation
            };
            wrapped.Id = WrapId(txt.ObjectId);
            return wrapped;
        }

        /// <summary>
        /// Wrap DBText
        /// </summary>
        public override Framework.Entity Wrap(Entity acadEntity)
        {
            // This cast throws for anything but DBText. Unlike MText, IsTransparent is always
            // false here.
            var txt = (DBText)acadEntity;
            var wrapped = new Framework.Text(txt.TextString,
                new Framework.Point3D(txt.Position.X, txt.Position.Y, txt.Position.Z),
                new Framework.Vector(txt.Normal.X, txt.Normal.Y, txt.Normal.Z))
            {
                LayerName = txt.Layer,
                Allignment = AcadHelper.GetContentAlignment(txt.Justify),
                Height = txt.Height,
                IsTransparent = false,
                Annotative = (Helper.AnnotativeStates)txt.Annotative,
                Rotation = txt.Rotation
            };
            // The Id is set after construction from the entity's ObjectId.
            wrapped.Id = WrapId(txt.ObjectId);
            return wrapped;
        }
    }
}

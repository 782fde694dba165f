/*
 * Job arguments carrying an entity type and a combinable job mode. Populate is zero, so it marks
 * the absence of SetRoom and SetCentre rather than a bit of its own.
 */
using System;
namespace ZENVELOR.Controls
{
    using DrasaVan.Notification;
    using static BridaNex.Helper;
    public class EntityPropertyJobArgs : JobArgs
    {
        [Flags]
        public enum Mode
        {
            Populate=0,
            SetRoom=1,
            SetCentre=2
        }

        public Mode JobMode;
        public EntityType Entity;

        public EntityPropertyJobArgs(EntityType ent, Mode mode)
        {
            Entity = ent;
            JobMode = mode;
        }
    }
}

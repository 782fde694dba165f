/*
 * Creates or looks up the extensible-storage schemas used to keep data on Revit elements. Each
 * method first returns an already registered schema with the same GUID, so repeated calls never
 * rebuild it, and a name or fields passed on a later call have no effect. New schemas share one
 * setup: public read, vendor-level write, the same vendor id and a string field named
 * "Parameter1". CreateLinkedModelSchema also registers three map-field schemas through
 * CreateSchema and links them as sub-schemas of its entity arrays.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ZallaRia.DataAccessLayer
{
    public class RevitSchemaHelper
    {
        public static readonly string LinkedModelSchemaName = "LinkedModel";
        public static readonly string PlanViewSchemaName = "PlanView";

        /// <summary>
        /// Builds a schema with string-keyed maps to strings, ints and doubles, an int-keyed map to
        /// doubles, three more string-to-int maps and the "Parameter1" string.
        /// </summary>
        public static Schema CreateSchema(string schemaName, Guid guid)
        {

            //// if schema is already loaded return it
            var schema = Schema.Lookup(guid);
            if (schema != null)
                return schema;

            SchemaBuilder builder = new SchemaBuilder(guid);

            builder.SetReadAccessLevel(AccessLevel.Public);

            // With vendor-level write access, only code carrying the matching vendor id can change
            // entities of this schema.
            builder.SetWriteAccessLevel(AccessLevel.Vendor);

            // set the vendor id
            builder.SetVendorId("BRIROLIA");

            // set the schema name
            builder.SetSchemaName(schemaName);

            // add different fields with their data type
            builder.AddMapField("StringMap", typeof(string), typeof(string));

            builder.AddMapField("IntMap", typeof(string), typeof(int));

            FieldBuilder db = builder.AddMapField("DoubleMap", typeof(string), typeof(double));
            FieldBuilder drdb = builder.AddMapField("DoubleResultMap", typeof(int), typeof(double));

            // The two double-map field builders are handed to RevitBaseDal.RevitVersionHandler
            // when it is set. This has to happen before Finish, after which the builder can no
            // longer be changed.
            RevitBaseDal.RevitVersionHandler?.SetFieldBuilderAsCustomType(db);
            RevitBaseDal.RevitVersionHandler?.SetFieldBuilderAsCustomType(drdb);

            builder.AddMapField("IntTextIDMap", typeof(string), typeof(int));
            builder.AddMapField("IntSolidIDMap", typeof(string), typeof(int));
            builder.AddMapField("IntCalcPointIDMap", typeof(string), typeof(int));

            builder.AddSimpleField("Parameter1", typeof(string));

            return builder.Finish();
        }


        /// <summary>
        /// The three sub-schemas are created or looked up before the parent, so their GUIDs are
        /// registered when the array fields refer to them. When the parent already exists, the
        /// method returns before touching the sub-schemas.
        /// </summary>
        public static Schema CreateLinkedModelSchema(Guid linkedModelSchemaGuid, 
            Guid winSchemaGuid, Guid roomSchemaGuid, Guid amnSchemaGuid)
        {
            var schema = Schema.Lookup(linkedModelSchemaGuid);
            if (schema != null)
                return schema;

            CreateSchema("WINDOW", winSchemaGuid);
            CreateSchema("ROOM", roomSchemaGuid);
            CreateSchema("AMENITY", amnSchemaGuid);

            SchemaBuilder builder = new SchemaBuilder(linkedModelSchemaGuid);

            builder.SetReadAccessLevel(AccessLevel.Public);

            builder.SetWriteAccessLevel(AccessLevel.Vendor);

            // set the vendor id
            builder.SetVendorId("BRIROLIA");

            // set the schema name
            builder.SetSchemaName(LinkedModelSchemaName);

            builder.AddSimpleField("Parameter1", typeof(string));

            // Each array field holds Entity values of exactly one sub-schema, named by the
            // field-name constants on RevitBaseDal.
            builder.AddArrayField(RevitBaseDal.linkedWindowDS, typeof(Entity))
                .SetSubSchemaGUID(winSchemaGuid);
            builder.AddArrayField(RevitBaseDal.linkedRoomDS, typeof(Entity))
                .SetSubSchemaGUID(roomSchemaGuid);
            builder.AddArrayField(RevitBaseDal.linkedAmenityDS, typeof(Entity))
                .SetSubSchemaGUID(amnSchemaGuid);

            return builder.Finish();
        }


        /// <summary>
        /// Adds a single string-array field, whose name is given by viewFieldId, next to
        /// "Parameter1".
        /// </summary>
        public static Schema CreatePlanViewSchema(Guid planViewSchemaGuid, string viewFieldId)
        {
            var schema = Schema.Lookup(planViewSchemaGuid);
            if (schema != null)
                return schema;

            SchemaBuilder builder = new SchemaBuilder(planViewSchemaGuid);

            builder.SetReadAccessLevel(AccessLevel.Public);

            builder.SetWriteAccessLevel(AccessLevel.Vendor);

            // set the vendor id
            builder.SetVendorId("BRIROLIA");

            // set the schema name
            builder.SetSchemaName(PlanViewSchemaName);

            builder.AddSimpleField("Parameter1", typeof(string));

            builder.AddArrayField(viewFieldId, typeof(string));

            return builder.Finish();
        }

    }
}

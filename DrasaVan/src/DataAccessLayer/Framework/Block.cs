/*
 * Plain data holder for a placed block: name, insertion point, layer, attribute name-value pairs,
 * and IDs for the instance and its definition; the constructor sets only name and location.
 */
using System.Collections.Generic;

namespace DrasaVan.DataAccessLayer.Framework
{
    public class Block 
    {
        public string Name { get; set; }
        public Point3D Location { get; set; }
        public string LayerName { get; set; }
        public Dictionary<string, string> AttributeCollection { get; set; }

        public ID Id { get; set; }
        public ID DefinitionId { get; set; }

        public Block(string name, Point3D location)
        {
            this.Name = name;
            this.Location = location;
        }
    }


}

/*
 * Looks up a named group in a COLLADA document and the transform matrix of the scene node that
 * places it, as overrides of DaeImporter. GetGroupElement finds the library node named
 * "instance-def-" plus the group name, ignoring case, and puts out its id. GetMatrixElement takes
 * such an id, finds the instance_node elements whose url is "#" plus that id, and returns the
 * first matrix child of their parent nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrasaVan.BusinessLayer.DaeImporters
{
    class DaeRhino : DaeImporter
    {
        protected override XElement GetMatrixElement(string groupName, IEnumerable<XElement> nodes, string groupId)
        {
            // The url and groupId are both lowercased, so the match ignores case.
            var matrixElements = daeDoc.Descendants(nameSpace + "library_visual_scenes")
                .Descendants(nameSpace + "visual_scene")
                .Descendants(nameSpace + "node")
                .Descendants(nameSpace + "instance_node")
                .Where(node => node.Attribute("url").Value.ToLower() == ("#" + groupId).ToLower())
                .Select(node => node.Parent);


            // When no instance_node refers to the group, the method returns null.
            if (matrixElements != null && matrixElements.Count() > 0)
            {
                return matrixElements.Elements(nameSpace + "matrix").FirstOrDefault();
            }

            return null;
        }

        protected override XElement GetGroupElement(string groupName, out string groupId)
        {
            // Set first so the out value is empty, not unassigned, when no node matches.
            groupId = "";
            groupName = groupName.ToLower();
            var photonGroups = 
                daeDoc.Descendants(nameSpace + "library_nodes")
                .Descendants(nameSpace + "node")
                .Where(node => node.Attribute("name").Value.ToLower() == "instance-def-" + groupName);
                
            
            if (photonGroups != null && photonGroups.Count() > 0)
            {
                var photonGroup = photonGroups.ElementAt(0);
                groupId = photonGroup.Attribute("id").Value.ToString();
                return photonGroup;
            }
            return null;
        }
    }
}

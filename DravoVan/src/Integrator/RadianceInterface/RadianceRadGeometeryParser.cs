/*
 * Turns a Radiance scene description file into a list of polygon faces. ParseFile reads every
 * line, skips blank, comment and one-word lines, and takes the second word as the primitive type.
 * It hands "plastic" and "glass" headers to ParseMaterial and "polygon" headers to ParsePolygon,
 * and records any other type in errors. Both parsers take the line index by reference and leave it
 * on the last line they read, so the loop's increment lands on the line after the primitive.
 * Faces, errors and the light multiplier belong to one parser instance and are filled in during a
 * single pass.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;

namespace DravoVan.Integrator.RadianceInterface
{
    public class RadianceRadGeometeryParser
    {
        public Dictionary<string, int> matname_id;
        public List<Face> Faces;
        public string Light_DataFilename;
        public List<string> errors;
        /// <summary>
        /// Starts at 1, so light radiances are unscaled until a brightdata header sets it;
        /// ParseMaterial multiplies each later "light" vector by it.
        /// </summary>
        double lightMultiplier = 1;

        public RadianceRadGeometeryParser()
        {
            Faces = new List<Face>();
            matname_id = new Dictionary<string, int>();
            errors = new List<string>();
        }

        /// <summary>
        /// The second word of the header line picks the branch, and token ends on the last line
        /// read: three lines further for "brightdata" and "light", and wherever
        /// MaterialHelper.ParseRad stops otherwise. Only that last branch returns a Material; the
        /// other two return null.
        /// </summary>
        public Material ParseMaterial(string[] lines, ref int token)
        {
            var firstLine = lines[token].Trim();
            var words = firstLine.Split(' ');
            Material material = null;
            if (words[1] =="brightdata"){
                // The data file name is the third word of the line after the header; the next line
                // is stepped over and the multiplier is the second word of the line after that.
                Light_DataFilename = lines[++token].Trim().Split(' ')[2];
                ++token;
                // Parsed with the invariant culture so "1.5" reads the same on any machine; a
                // non-numeric word makes double.Parse throw.
                lightMultiplier = double.Parse(lines[++token].Trim().Split(' ')[1], CultureInfo.InvariantCulture);
            }else if (words[1] =="light"){ //light
                token += 2;
                var material_name=words[2];
                words = lines[++token].Split(' ');
                int ibuf = 1;
                // Reading starts at index 1, skipping the first word of the argument line.
                LightVector irad_light = DrasaVan.DataAccessLayer.Framework.LightVector.Parse(words, ref ibuf) * lightMultiplier;
            }
            else
            {
                string materialName;
                material = MaterialHelper.ParseRad(lines, ref token, out materialName);
                // A null material or a blank name becomes an ArgumentException carrying the header
                // line, and ParseFile does not catch it.
                if (material == null || string.IsNullOrWhiteSpace(materialName))
                    throw new ArgumentException("couldn't parse material " + firstLine);
            }
            return material;
        }

        /// <summary>
        /// Reads one polygon starting at its header line; the first word names the material and
        /// becomes the face's layer name, and token ends on the last vertex line read.
        /// </summary>
        public void ParsePolygon(string[] lines, ref int token)
        {
            var firstLine = lines[token].Trim();
            var words = firstLine.Split(' ');
            var material_name = words[0];
            if (matname_id.ContainsKey(material_name))
            {
                var materialId = matname_id[material_name];
            }
            // Two lines after the header is the integer-argument line; the ++token below then
            // moves to the line holding the real-argument count.
            token += 2;
            var face = new Face();
            face.Vertecies = new List<Point3D>();
            face.LayerName = material_name;

            // A count of 12 gives 4 vertices, and integer division drops any remainder. int.Parse
            // throws on a non-numeric count.
            // The count may share its line with the first vertex ("9 x y z", as the converter writes
            // the model): the vertex is then read from that line.
            words = lines[++token].Trim().Split(' ');
            for (int i = 0, l = int.Parse(words[0]) / 3; i < l; i++)
            {
                if (i == 0 && words.Length > 1)
                    words[0] = string.Empty; // the count, dropped with the empty entries below
                else
                    words = lines[++token].Trim().Split(' ');
                // Splitting on single spaces leaves empty entries wherever spaces repeat; dropping
                // them lets LightVector.Parse start at index 0 on the three coordinates.
                List<string> cleanWords = new List<string>();
                for (int wi = 0; wi < words.Length; wi++)
                {
                    if (!string.IsNullOrWhiteSpace(words[wi]))
                        cleanWords.Add(words[wi]);
                }                
                var buf = 0;
                var v = LightVector.Parse(cleanWords.ToArray(), ref buf);
                face.Vertecies.Add(Point3D.FromLightVector(v));
            }
            // The normal is computed only after every vertex is in place.
            face.Closed = true;
            face.CalcNormal();
            Faces.Add(face);
        }

        public static List<Face> ParseFile(string filepath)
        {
            var lines = File.ReadAllLines(filepath);

            RadianceRadGeometeryParser parser = new RadianceRadGeometeryParser();

            int totalFacesCount = 0;
            for (int line = 0; line < lines.Length; line++)
            {
                var l = lines[line].Trim();
                if (string.IsNullOrWhiteSpace(l) || l[0] == '#')
                    continue;
                var words = l.Split(' ');
                // An argument line ("0" and the like) of a primitive of an unknown type is no header.
                if (words.Length < 2)
                    continue;
                var type = words[1];

                switch (type)
                {
                    case "plastic":
                    case "glass":
                        // line is passed by reference, so the primitive's argument lines are not
                        // scanned again as headers.
                        parser.ParseMaterial(lines, ref line);
                        break;
                    case "polygon":
                        parser.ParsePolygon(lines, ref line);
                        totalFacesCount++;
                        break;
                    default:
                        // The lines of an unrecognised primitive are not skipped as a block, so
                        // each of its argument lines with two or more words also adds an entry
                        // here, e.g. "9 x y z" gives "Cannot parse x".
                        parser.errors.Add("Cannot parse " + type);

                        break;
                }

            }
            return parser.Faces;
        }
    }
}

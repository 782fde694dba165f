/*
 * Describes a glass-like material whose optics come from an external BSDF XML file, together with
 * a thickness and an orientation vector. It can be built from a path, which snaps the given normal
 * to a standard axis, or filled from text tokens by Parse. ParseParams instead reads the same
 * tokens plus a name into a separate MaterialParameters. ToString writes the type name and fields
 * in the order Parse reads them, and ToRadString emits a Radiance BSDF material that points into
 * Assets/BSDFs. Equality and hashing use the type name, thickness, file name and normal.
 */
using BridaNex;
using ProtoBuf;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    [ProtoContract]
    public class BSDFRadiance : ThinGlass
    {
        [ProtoMember(1)]
        double Thickness;

        [ProtoMember(2)]
        public LightVector Normal;

        [ProtoMember(3)]
        string XmlFilename;

        public BSDFRadiance()
        {
            this.BSDFType = Helper.BSDFTypes.BSDFRadiance;
        }

        /// <summary>
        /// Creates the material from a BSDF xml file given by its reference path.
        /// </summary>
        /// <param name="xmlpath">Referenz Path</param>
        /// <param name="normal"></param>
        /// <param name="thickness"></param>
        public BSDFRadiance(string xmlpath, LightVector normal, double thickness): base(0.7,1.53)
        {
            // Double quotes are stripped so the name can later be wrapped in quotes exactly once.
            this.XmlFilename = xmlpath.Replace("\"", "");

            // Angular tolerance of 1.5°, expressed as its sine, for the BridaNex vertical and
            // horizontal tests.
            double tolerance = Math.Sin(Helper.ToRadian(1.5));
            var vecNormal = new Vector(normal.X, normal.Y, normal.Z);
            if (vecNormal.IsVertical(tolerance)) //std only vertical
            {
                this.Normal = new LightVector(0, 0, 1);
            }
            else if (vecNormal.IsHorizontal(tolerance))
            {
                this.Normal = new LightVector(0, 1, 0);
            }
            else
            {
                LightVector vecX, _;
                LightVector.CreateAxis(normal, out vecX, out _);
                // For a normal that is neither vertical nor horizontal, the first axis from
                // CreateAxis is taken with every component made non-negative.
                this.Normal = new LightVector(Math.Abs(vecX.X), Math.Abs(vecX.Y), Math.Abs(vecX.Z));
            }  

            this.Thickness = thickness;
            BSDFType = Helper.BSDFTypes.BSDFRadiance;
        }

       

        public override Material Parse(string[] lineTokens, ref int currentToken)
        {
            // Needs five tokens from currentToken: thickness, the normal as read by
            // LightVector.Parse, and the file name. currentToken is advanced past them so the
            // caller can continue.
            if (lineTokens.Length < (currentToken + 5))
            {
                throw new IndexOutOfRangeException("Cannot parse material: BSDFRadiance.");
            }

            this.Thickness = Double.Parse(lineTokens[currentToken++]);

            this.Normal = LightVector.Parse(lineTokens, ref currentToken);

            this.XmlFilename = lineTokens[currentToken++];

            return this;
        }

        public override MaterialParameters ParseParams(string[] ar, ref int currentToken)
        {
            // Reads a leading name as well, hence six tokens; this instance is left unchanged.
            if (ar.Length < (currentToken + 6))
            {
                throw new IndexOutOfRangeException("Cannot parse material: BSDFRadiance.");
            }

            var matp = new MaterialParameters();

            matp.Name = ar[currentToken++];
            matp.Thickness =Double.Parse(ar[currentToken++]);
            matp.Normal = LightVector.Parse(ar, ref currentToken);
            matp.Xmlfilename = ar[currentToken++];
            return matp;
        }

        public override string ToString()
        {
            // Strips quotes from the stored field itself, then quotes it once in the output.
            XmlFilename = XmlFilename.Replace("\"", "");
            return string.Format("{0} {1} {2} \"{3}\"",
                GetType().Name,
                Thickness,
                Normal,
                XmlFilename);
        }

        public override string ToRadString(string id)
        {
            StringBuilder str=new StringBuilder();
            XmlFilename = XmlFilename.Replace("\"", "");
            string xmlpath = Helper.WrapPathInQuotation(Path.Combine("Assets", "BSDFs", XmlFilename)); //revit has to have copy function for root/assets
            
            str.AppendLine("void BSDF " + id);
            // Radiance string arguments: thickness, the quoted path, the three normal values (read
            // by Radiance as the up orientation), and "." for the function file; the two zero
            // lines are the integer and real argument counts.
            str.AppendLine(string.Format("6 {0} {1} {2} .",Thickness,xmlpath,Normal));
            str.AppendLine("0");
            str.AppendLine("0");

            return str.ToString();
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var otherMat = obj as BSDFRadiance;

            if (otherMat == null)
            {
                return false;
            }

            // Comparing type names makes instances of different subclasses unequal even when their
            // fields match.
            return (GetType().Name == otherMat.GetType().Name
                && Thickness == otherMat.Thickness
                && XmlFilename == otherMat.XmlFilename
                && Normal == otherMat.Normal);
        }

        public override int GetHashCode()
        {
            // Combines the same fields Equals compares with the usual 17/31 scheme; unchecked lets
            // the products wrap instead of throwing on overflow.
            return unchecked (((((17 * 31) + GetType().Name.GetHashCode()) * 31)
                + Thickness.GetHashCode()) * 31
                + XmlFilename.GetHashCode()) * 31
                + Normal.GetHashCode();
        }
    }
}

/*
 * Holds the parameters of one parsed material as the ParseParams methods fill them in. Fields
 * numbered 1 to 13 are carried by protobuf; Type maps Name to a material kind, and Equals compares
 * the fields one by one.
 */
using System;
using System.Xml.Serialization;
using ProtoBuf;
using BridaNex;

namespace DrasaVan.DataAccessLayer.Framework.Materials
{
    [Serializable]
    [ProtoContract]
    public class MaterialParameters
    {
        /// <summary>
        /// id, color_id and color have no ProtoMember, so protobuf does not carry them, but Equals
        /// still compares them.
        /// </summary>
        public string id;
        public string color_id;

        [ProtoMember(1)]
        public string Name;
        [ProtoMember(2)]
        public string TexturePath;
        /// <summary>
        /// Starts at −1 per channel until a ParseParams method writes it. ThinGlass sets
        /// Reflectance and Transmittance, while Mirror and Diffuse set Reflectance.
        /// </summary>
        [ProtoMember(3)]
        public LightVector Reflectance = new LightVector(-1);
        [ProtoMember(4)]
        public LightVector Specular = new LightVector(-1);
        [ProtoMember(5)]
        public LightVector Transmittance = new LightVector(-1);
        [ProtoMember(6)]
        public String Xmlfilename;
        [ProtoMember(7)]
        public double Thickness;
        [ProtoMember(8)]
        public LightVector Normal = new LightVector(0, 0, 1);
        /// <summary>
        /// Default used when a material does not set an index.
        /// </summary>
        [ProtoMember(9)]
        public double RefractiveIndex = 1.52;
        [ProtoMember(10)]
        public double Specularity;
        [ProtoMember(11)]
        public double RoughnessU;
        [ProtoMember(12)]
        public double RoughnessV;
        [ProtoMember(13)]
        public double TransmissionSpecularity;
        public string color = string.Empty;

        public Helper.Material_Types Type
        {
            get
            {
                try
                {
                    // "diffusetexture" in any letter case maps to Diffuse. Any other Name must
                    // match an enum member name exactly, because Enum.Parse is called without
                    // ignoring case.
                    if (!string.IsNullOrEmpty(Name) && Name.Equals("diffusetexture", StringComparison.OrdinalIgnoreCase))
                        return Helper.Material_Types.Diffuse;
                    else
                        return (Helper.Material_Types)Enum.Parse(typeof(Helper.Material_Types), Name);
                }
                catch
                {
                    // Any failure, including a null Name, becomes a plain Exception whose message
                    // carries the name.
                    throw new Exception("cannot parse material name: " + Name);
                }
            }
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // An object of another type makes this cast throw InvalidCastException rather than
            // return false.
            var copy = (MaterialParameters)obj;

            // TexturePath is not part of the comparison.
            var eq = id == copy.id &&
                     Name == copy.Name &&
                     Reflectance == copy.Reflectance &&
                     Specular == copy.Specular &&
                     Transmittance == copy.Transmittance &&
                     Xmlfilename == copy.Xmlfilename &&
                     Thickness == copy.Thickness &&
                     Normal == copy.Normal &&
                     RefractiveIndex == copy.RefractiveIndex &&
                     Specularity == copy.Specularity &&
                     RoughnessU == copy.RoughnessU &&
                     RoughnessV == copy.RoughnessV &&
                     TransmissionSpecularity == copy.TransmissionSpecularity &&
                     color_id == copy.color_id &&
                     color == copy.color;
            return eq;
        }

    }
}

using System;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.BusinessLayer.Settings
{
    /// <summary>
    /// Persisted with protobuf-net; each ProtoMember number identifies a field in stored data, so
    /// numbers must stay unique and unchanged even when fields are reordered.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public sealed class RaytracingSection
    {
        #region Public members
        /// <summary>
        /// Number of iterations to perform for each calculation that uses Raytracing.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public int Iterations = 40000;

        /// <summary>
        /// Number of indirect bounces to cast regardless of hit results. Original approach.
        /// </summary>
        [ProtoMember(3, IsRequired = true)]
        public int IndirectBounces = 10;

        /// <summary>
        /// The maximum number of bounces that a ray casted by the engine will continue to bounce while hitting something.
        /// </summary>
        [ProtoMember(4, IsRequired = true)]
        public int MaxBounces = 10;

        /// <summary>
        /// Not marked IsRequired, so protobuf-net omits it when zero and it reads back as zero.
        /// </summary>
        [ProtoMember(2)]
        public int ShadowRays;

        /// <summary>
        /// Whatever value is loaded, SetFixedValues forces this back to MonteCarlo.
        /// </summary>
        [ProtoMember(17)]
        public Helper.RaytracingMethod RaytracingMethod = Helper.RaytracingMethod.MonteCarlo;

        [ProtoMember(24, IsRequired = true)]
        public bool UseDefaultValues = true;

        [ProtoMember(26)]
        public Helper.GROUPS RenderingGroup = Helper.GROUPS.GroupA;

        [ProtoMember(27, IsRequired = true)]
        public double DiffuseIntensity = 0.8;

        [ProtoMember(28, IsRequired = true)]
        public double SpecularIntensity = 0.8;

        [ProtoMember(29, IsRequired = true)]
        public double SpecularPower = 8;

        /// <summary>
        /// Should convert the output to radiative format with reflectances accounted?
        /// </summary>
        [ProtoMember(11, IsRequired = true)]
        public bool ConvertToRadFormat;

        /// <summary>
        /// Overrides the project LuminaneEfficaccy
        /// </summary>
        [ProtoMember(30, IsRequired = true)]
        public bool UseDefaultLW = true;

        /// <summary>
        /// A custom Luminance Efficacy to use when no timestamp is assigned to an existing result in the results DB.
        /// This is used when convertToRad.
        /// </summary>
        [ProtoMember(31, IsRequired = true)]
        public double CustomLW;
        #endregion Public members

        /// <summary>
        /// Internal so outside code cannot construct it; protobuf-net can still create it during
        /// deserialization.
        /// </summary>
        internal RaytracingSection() { }

        /// <summary>
        /// Call after loading to put back the values that users are not allowed to change.
        /// </summary>
        public void SetFixedValues()
        {
            this.RaytracingMethod = Helper.RaytracingMethod.MonteCarlo;
        }

    }
}

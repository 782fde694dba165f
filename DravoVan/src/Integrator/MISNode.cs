namespace DravoVan.Integrator
{
    /// <summary>
    /// Stores per-vertex data used for multiple importance sampling: the sampling probabilities in
    /// each direction and whether the vertex is specular.
    /// </summary>
    internal struct MISNode
    {
        /// <summary>
        /// Represents the probability of when the ray toward the light
        /// </summary>
        public double pTowardLight;

        /// <summary>
        /// Represents the probability of when the ray toward the camera
        /// </summary>
        public double pTowardEye;

        /// <summary>
        /// Indicates whether the intersection came from specular re
        /// </summary>
        public bool isSpecular;
    }
}

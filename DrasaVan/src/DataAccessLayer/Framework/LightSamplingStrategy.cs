namespace DrasaVan.DataAccessLayer.Framework
{
    


    /// <summary>
    /// Defines the options regarding the sampling strategy.
    /// </summary>
    public enum LightSamplingStrategy
    {
        /// <summary>
        /// Sample the area
        /// </summary>
        Area,

        /// <summary>
        /// Sample the hemisphere 
        /// </summary>
        Spherical
    }
}

namespace DrasaVan.DataAccessLayer.Framework
{
    // Represents a point light source that emanates light uniformly
    // in all directions.
    abstract class PointLight : Light
    {
        public LightVector Position { get; set; }
        public LightVector DiffuseColor { get; set; }
        public LightVector SpecularColor { get; set; }

        public PointLight(LightVector pos, LightVector diffuseColor, LightVector specularColor)
        {
            Position = pos;
            DiffuseColor = diffuseColor;
            SpecularColor = specularColor;
        }

        /// <summary>
        /// All light leaves from a single position, so the source is treated as a delta.
        /// </summary>
        public override bool IsDelta { get { return true; } }
    }
}

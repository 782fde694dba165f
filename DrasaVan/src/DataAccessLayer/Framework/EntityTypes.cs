namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// Values of LEntity.EntityType given to the triangles read by the converter. They follow
    /// the codes the data-access layers write: -2 plain, -4 window frame (LEntity.ECategory.
    /// WindowWall), -1 window glass (LEntity.ECategory.VirtualSurface, openings are -1 and
    /// above), and 0 and above a light index.
    /// </summary>
    public static class EntityTypes
    {
        public const int lEntityTriangle = -2;
        public const int TRIANGLE = -2;
        public const int AMBIENTTRIANGLE = -10;
        public const int LIGHTTRIANGLE = 0;
        public const int WINDOW = (int)LEntity.ECategory.VirtualSurface;
        public const int FRAME = (int)LEntity.ECategory.WindowWall;
        public const int OBBOX = (int)LEntity.ECategory.Grid;
    }
}

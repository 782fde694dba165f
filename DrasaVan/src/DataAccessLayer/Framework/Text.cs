/*
 * A text annotation entity holding content, font, height, rotation, alignment, location and
 * normal. It also has a placeholder form: DummyText creates a Text whose Id is built from
 * ID.DummyId, and IsDummyText tests its Id with ID.IsDummyId.
 */
namespace DrasaVan.DataAccessLayer.Framework
{
    public class Text : Entity
    {
        public string LayerName { get; set; }

        public string Content { get; set; }

        public string Font { get; set; }

        public bool IsTransparent { get; set; }

        public double Height { get; set; }

        public double Rotation { get; set; }

        public System.Drawing.ContentAlignment Allignment { get; set; }

        public BridaNex.Helper.AnnotativeStates Annotative { get; set; }

        public BridaNex.Helper.OperationMode CreateMode { get; set; }

        public Point3D Location { get; set; }

        public Vector Normal { get; set; }

        public object NativeViewObject = null;


        public Text()
        {
        }

        /// <summary>
        /// Sets only content, location and normal; the other properties keep their defaults.
        /// </summary>
        public Text(string txt, Point3D location, Vector direction)
        {
            Content = txt;
            Location = location;
            Normal = direction;
        }

        public bool IsDummyText()
        {
            return ID.IsDummyId(Id);
        }


        public static Text DummyText()
        {
            return new Text() { Id = new ID(ID.DummyId) };
        }

    }
}

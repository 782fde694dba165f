/*
 * A named Entity that also carries an untyped native object.
 */
namespace DrasaVan.DataAccessLayer.Framework
{
    public class MBSView:Entity
    {
        public string Name;
        public object NativeObject { get; set; }
    }
}

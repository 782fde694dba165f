/*
 * Generic contract to read one T from an XmlNode and to write one back.
 */
using System.Xml;

namespace DrasaVan.DataAccessLayer
{
    public interface IXmlSerializer<T>
    {
        T Wrap(XmlNode node);

        void Write(T ent, XmlNode node);

        
    }

}

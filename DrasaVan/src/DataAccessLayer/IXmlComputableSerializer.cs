/*
 * Extends the single-entity XML serializer with list reading and writing, detail handling and
 * regulation-specific result output; it also declares the three-value OpenState enum.
 */
using static BridaNex.Helper;
using System.Collections.Generic;
using System.Xml;

namespace DrasaVan.DataAccessLayer
{
    

    public interface IXmlComputableSerializer<T> : IXmlSerializer<T>
    {
        T WrapDetails(XmlNode node);

        List<T> WrapEntities(XmlNode nodes);

        void WriteEntities(List<T> ents, XmlNode node);

        void WriteDetails(List<T> ents, XmlNode node);

        void WriteResults(List<T> ents, XmlNode node, Regulations regulation);


    }

    public enum OpenState
    {
        Read,
        Write,
        Notify,
    }
}

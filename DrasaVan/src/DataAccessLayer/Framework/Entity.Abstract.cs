using ProtoBuf;
using System;
using System.Xml.Serialization;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// Basis Template für MBS-Brirolia Objekte
    /// </summary>

    [ProtoContract]
    [XmlInclude(typeof(LightVector))]
    [XmlInclude(typeof(DualQuaternion))]
    [XmlInclude(typeof(PointList))]
    public abstract class Entity : ICloneable
    {
        /// <summary>
        /// Die Toleranz mit der die Mathematischen Berechnungen durchgeführt werden.
        /// </summary>
        public static double Tolerance = 0.001;

        /// <summary>
        /// Prüft ob eine zahl im Tolleranzbereich zu Null ist.
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static bool isZero(double v)
        {
            // Both bounds are inclusive: with Tolerance 0.001, 0.001 and -0.001 count as zero but
            // 0.0011 does not. Tolerance is a writable static shared by every Entity, so changing
            // it shifts all tolerance checks at once.
            return v <= Tolerance && v >= -Tolerance;
        }
        /// <summary>
        /// Kopiert das Entity mit Hilfe des ICloneable Interfaces.
        /// </summary>
        /// <returns></returns>
        public abstract Object Clone();

        /// <summary>
        /// Nur für Interne Zwecke. Der Aufruf von Transfer kann zu ungewollten Veränderung der Objekte führen!!
        /// </summary>
        /// <param name="x">X-Werte Verschiebung</param>
        /// <param name="y">Y-Werte Verschiebung</param>
        /// <param name="z">Z-Werte Verschiebung</param>
        public abstract void Transfer(double x, double y, double z);

        /// <summary>
        /// Dreht die Geometrie entlang der Z-Achse um den Winkel Angle. Der Aufruf dieser Methode kann zu unbeabsichtigten Änderungen der Geometie führen.
        /// </summary>
        /// <param name="angle">Der winkel der Drehung. Der Winkel muss im Bogenmaß angegeben werden.</param>
        public abstract void rotateZ(double angle) ;

        public abstract bool isEqual(Entity v) ;
    }
}

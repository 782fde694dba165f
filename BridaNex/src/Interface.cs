/*
 * Declares shared enums and static XML helpers that build nodes and read element text. The
 * builders accept either a document or a node inside one, and create the new node through the
 * owning document before attaching it. The readers turn a missing node into a fallback value
 * instead of throwing.
 */
using System;
using System.Xml;

namespace BridaNex
{
    public enum LogCategory
    {
        Any = 0,
        Error = 1,
        Warning = 2,
        Info = 3,
        General = 4
    }

    public enum VerticalAlignStyle
    {
        None = 0,
        Bottom = 1,
        Center = 2,
        Top = 3
    }

    public enum BriroliaStatusType
    {
        BUSY = 0,
        READY = 1,
        NOT_READY = 2,
        ERROR = 3,
        SHUTDOWN = 4
    }

    public class XmlHelper
    {
        public static void AppendAttribute(XmlNode ele, string name, string value)
        {
            // An XmlDocument has no OwnerDocument, so the null case casts the node to XmlDocument
            // and uses it to create the attribute; any other node without an owner makes that cast
            // throw.
            XmlAttribute attr = ele.OwnerDocument == null
                ? ((XmlDocument)ele).CreateAttribute(name)
                : ele.OwnerDocument.CreateAttribute(name);
            attr.Value = value;
            ele.Attributes.Append(attr);
        }

        public static XmlElement AppendElement(XmlNode ele, string name, string value)
        {
            XmlElement eleNew = ele.OwnerDocument == null
                ? ((XmlDocument)ele).CreateElement(name)
                : ele.OwnerDocument.CreateElement(name);

            // A null value leaves the new element empty rather than setting its text.
            if (value != null)
            {
                eleNew.InnerText = value.ToString();
            }

            ele.AppendChild(eleNew);
            return eleNew;
        }

        public static string ElementValueAsString(XmlNode node)
        {
            if (node != null)
            {
                return node.InnerText;
            }
            else
            {
                return string.Empty;
            }
        }

        public static bool ElementValueAsBoolean(XmlNode node)
        {
            if (node != null)
            {
                // bool.Parse accepts only True or False, ignoring case and surrounding white
                // space; any other text throws FormatException instead of returning false.
                return bool.Parse(node.InnerText);
            }
            else
            {
                return false;
            }
        }

        public static int ElementValueAsInt(XmlNode node)
        {
            if (node != null)
            {
                if ( int.TryParse(node.InnerText, out int n))
                    return n;
            }
            // -1 is returned both for a missing node and for text that does not parse, so a stored
            // value of -1 cannot be told apart from a failure. The double and float readers behave
            // the same way.
            return -1;
        }

        public static double ElementValueAsDouble(XmlNode node)
        {
            if (node != null)
            {
                if (Double.TryParse(node.InnerText, out double n))
                    return n;
            }
            return -1.0;
        }

        public static float ElementValueAsFloat(XmlNode node)
        {
            if (node != null)
            {
                if (float.TryParse(node.InnerText, out float n))
                    return n;
            }
            return -1f;
        }
    }
}

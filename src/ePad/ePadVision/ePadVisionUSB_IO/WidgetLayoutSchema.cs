/*
 * Defines the attribute names of a widget entry as static strings and builds from them, once, an
 * XML Schema text that declares one element carrying those attributes. The static constructor
 * fills every name before it composes Schema, and callers read both the names and Schema as fixed
 * values.
 */
using System;
using System.Text;

using System.Security;

using System.Windows.Forms;


namespace Garvoria.ePad.ePadVision.ePadVisionUSB_IO
{
    internal struct WidgetLayoutSchema
    {
        /// <summary>
        /// Holds a complete XSD document with a single element declaration named by EntryName.
        /// </summary>
        public static readonly String Schema;

        public static readonly String EntryName;

        public static readonly String ID;
        public static readonly String Type;
        public static readonly String FontName;
        public static readonly String BGColor;
        public static readonly String FGColor;
        public static readonly String Width;
        public static readonly String Height;

        public static readonly String X;
        public static readonly String Y;
        public static readonly String Effect;
        public static readonly String GrpID;
        public static readonly String Text;


        static WidgetLayoutSchema()
        {
            // The names must be assigned before the StringBuilder lines below, because
            // String.Format writes a null argument as an empty string and the schema would then
            // declare attributes with empty names.
            EntryName = "Widget";

            ID = "ID";
            Type = "Type";
            FontName = "FontName";
            BGColor = "BGColor";
            FGColor = "FGColor";
            Width = "Width";
            Height = "Height";

            X = "X";
            Y = "Y";
            Effect = "Effect";
            GrpID = "GrpID";
            Text = "Text";

            StringBuilder s = new StringBuilder();
            s.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            // The target namespace and default namespace share one URI and elementFormDefault is
            // qualified, so a document must put the element in that namespace to validate.
            s.AppendLine("<xs:schema id=\"WidgetLayout\" targetNamespace=\"http://tempuri.org/WidgetLayout.xsd\" elementFormDefault=\"qualified\" xmlns=\"http://tempuri.org/WidgetLayout.xsd\" xmlns:mstns=\"http://tempuri.org/WidgetLayout.xsd\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">");

            s.AppendLine(String.Format("<xs:element name=\"{0}\">", EntryName));
            s.AppendLine("<xs:complexType>");

            // The empty sequence means the element has no child elements; all data sits in
            // attributes.
            s.AppendLine("<xs:sequence>");
            s.AppendLine("</xs:sequence>");

            s.AppendLine(String.Format("<xs:attribute name=\"{0}\" type=\"xs:string\" />", ID));
            s.AppendLine(String.Format("<xs:attribute name=\"{0}\" type=\"xs:string\" />", Type));
            s.AppendLine(String.Format("<xs:attribute name=\"{0}\" type=\"xs:string\" />", FontName));
            s.AppendLine(String.Format("<xs:attribute name=\"{0}\" type=\"xs:string\" />", BGColor));
            s.AppendLine(String.Format("<xs:attribute name=\"{0}\" type=\"xs:string\" />", FGColor));
            // Width, Height, X and Y are unsignedShort, so only whole numbers from 0 to 65535
            // validate; the other attributes accept any string.
            s.AppendLine(String.Format("<xs:attribute name=\"{0}\" type=\"xs:unsignedShort\" />", Width));
            s.AppendLine(String.Format("<xs:attribute name=\"{0}\" type=\"xs:unsignedShort\" />", Height));
            s.AppendLine(String.Format("<xs:attribute name=\"{0}\" type=\"xs:unsignedShort\" />", X));
            s.AppendLine(String.Format("<xs:attribute name=\"{0}\" type=\"xs:unsignedShort\" />", Y));
            s.AppendLine(String.Format("<xs:attribute name=\"{0}\" type=\"xs:string\" />", Effect));
            s.AppendLine(String.Format("<xs:attribute name=\"{0}\" type=\"xs:string\" />", GrpID));
            s.AppendLine(String.Format("<xs:attribute name=\"{0}\" type=\"xs:string\" />", Text));

            s.AppendLine("</xs:complexType>");
            s.AppendLine("</xs:element>");

            s.AppendLine("</xs:schema>");

            Schema = s.ToString();
        }
    }
}

/*
 * Converts a product record to and from a product element with id and type attributes: serialize
 * parses an element, and deserialize builds one.
 */
using System;
using System.Xml;

[System.Serializable]
public class Product
{
    public string id;
    public int type;

    public Product()
    {

    }

    public static Product serialize(XmlNode xml)
    {
        Product product = new Product();

        if (xml.Attributes["id"] != null)
        {
            product.id = xml.Attributes["id"].Value;
        }

        if (xml.Attributes["type"] != null)
        {
            product.type = System.Convert.ToInt16(xml.Attributes["type"].Value);
        }

        return product;
    }

    /// <summary>
    /// The element belongs to a new XmlDocument made on each call, so a caller must import it
    /// before adding it to another document.
    /// </summary>
    public static XmlNode deserialize(Product product)
    {
        XmlDocument xml = new XmlDocument();
        XmlNode product_xml = xml.CreateElement("product");

        XmlAttribute id_xml = xml.CreateAttribute("id");
        id_xml.Value = product.id;
        product_xml.Attributes.Append(id_xml);

        XmlAttribute type_xml = xml.CreateAttribute("type");
        type_xml.Value = product.type.ToString();
        product_xml.Attributes.Append(type_xml);

        return product_xml;
    }
}

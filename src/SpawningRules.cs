/*
 * Holds the tuning ranges for spawning as min/max pairs, and converts them to and from a rule XML
 * element with one attribute per field. serialize reads each attribute that is present into a new
 * instance and leaves absent ones at zero; deserialize writes all sixteen. Float fields are parsed
 * and formatted with the invariant culture, so they always use a decimal point. Integer fields use
 * the current culture.
 */
using System;
using System.Globalization;
using System.Xml;

[System.Serializable]
public class SpawningRules
{
    /// <summary>
    /// Each pair is stored exactly as read; neither method compares a min with its max.
    /// </summary>
    public int stackMinSize;
    public int stackMaxSize;
    /// <summary>
    /// The speed and gravity ranges are floats; the other pairs are whole numbers.
    /// </summary>
    public float spawnSpeedMin;
    public float spawnSpeedMax;
    public float gravityMin;
    public float gravityMax;
    public int spawnFreezeMin;
    public int spawnFreezeMax;
    public int spawnKillMin;
    public int spawnKillMax;
    public int spawnKillQuantityMin;
    public int spawnKillQuantityMax;
    /// <summary>
    /// Kill gravity has its own pair, parsed and written like the other floats.
    /// </summary>
    public float killGravityMin;
    public float killGravityMax;
    public int goldenSmightyMin;
    public int goldenSmightyMax;

    /// <summary>
    /// The empty constructor leaves every field at zero; serialize relies on that and only
    /// overwrites fields whose attribute exists.
    /// </summary>
    public SpawningRules()
    {

    }

    public static SpawningRules serialize(XmlNode xml)
    {
        SpawningRules rule = new SpawningRules();

        // Convert.ToInt32 throws FormatException on non-numeric text and OverflowException beyond
        // the Int32 range, which ends the whole parse.
        if (xml.Attributes["stackMinSize"] != null)
        {
            rule.stackMinSize = System.Convert.ToInt32(xml.Attributes["stackMinSize"].Value);
        }

        if (xml.Attributes["stackMaxSize"] != null)
        {
            rule.stackMaxSize = System.Convert.ToInt32(xml.Attributes["stackMaxSize"].Value);
        }

        if (xml.Attributes["spawnSpeedMin"] != null)
        {
            // With the invariant culture, "1.5" reads as 1.5; under a locale that uses a decimal
            // comma, a culture-dependent parse could read it as 15.
            rule.spawnSpeedMin = System.Convert.ToSingle(xml.Attributes["spawnSpeedMin"].Value, CultureInfo.InvariantCulture);
        }

        if (xml.Attributes["spawnSpeedMax"] != null)
        {
            rule.spawnSpeedMax = System.Convert.ToSingle(xml.Attributes["spawnSpeedMax"].Value, CultureInfo.InvariantCulture);
        }

        if (xml.Attributes["gravityMin"] != null)
        {
            rule.gravityMin = System.Convert.ToSingle(xml.Attributes["gravityMin"].Value, CultureInfo.InvariantCulture);
        }

        if (xml.Attributes["gravityMax"] != null)
        {
            rule.gravityMax = System.Convert.ToSingle(xml.Attributes["gravityMax"].Value, CultureInfo.InvariantCulture);
        }

        // The freeze, kill, kill quantity and golden pairs are integers, read with the current
        // culture.
        if (xml.Attributes["spawnFreezeMin"] != null)
        {
            rule.spawnFreezeMin = System.Convert.ToInt32(xml.Attributes["spawnFreezeMin"].Value);
        }

        if (xml.Attributes["spawnFreezeMax"] != null)
        {
            rule.spawnFreezeMax = System.Convert.ToInt32(xml.Attributes["spawnFreezeMax"].Value);
        }

        if (xml.Attributes["spawnKillMin"] != null)
        {
            rule.spawnKillMin = System.Convert.ToInt32(xml.Attributes["spawnKillMin"].Value);
        }

        if (xml.Attributes["spawnKillMax"] != null)
        {
            rule.spawnKillMax = System.Convert.ToInt32(xml.Attributes["spawnKillMax"].Value);
        }

        if (xml.Attributes["spawnKillQuantityMin"] != null)
        {
            rule.spawnKillQuantityMin = System.Convert.ToInt32(xml.Attributes["spawnKillQuantityMin"].Value);
        }

        if (xml.Attributes["spawnKillQuantityMax"] != null)
        {
            rule.spawnKillQuantityMax = System.Convert.ToInt32(xml.Attributes["spawnKillQuantityMax"].Value);
        }

        if (xml.Attributes["killGravityMin"] != null)
        {
            rule.killGravityMin = System.Convert.ToSingle(xml.Attributes["killGravityMin"].Value, CultureInfo.InvariantCulture);
        }

        if (xml.Attributes["killGravityMax"] != null)
        {
            rule.killGravityMax = System.Convert.ToSingle(xml.Attributes["killGravityMax"].Value, CultureInfo.InvariantCulture);
        }

        if (xml.Attributes["goldenSmightyMin"] != null)
        {
            rule.goldenSmightyMin = System.Convert.ToInt32(xml.Attributes["goldenSmightyMin"].Value);
        }

        if (xml.Attributes["goldenSmightyMax"] != null)
        {
            rule.goldenSmightyMax = System.Convert.ToInt32(xml.Attributes["goldenSmightyMax"].Value);
        }

        // Attributes are looked up by exact, case-sensitive name, and any other attributes on the
        // element are ignored.
        return rule;
    }

    /// <summary>
    /// Builds a detached rule element in a new XmlDocument; a caller adding it to another document
    /// must import it first.
    /// </summary>
    public static XmlNode deserialize(SpawningRules rule)
    {
        XmlDocument xml = new XmlDocument();
        XmlNode rule_xml = xml.CreateElement("rule");

        // Every field is written, in field order, so a round trip gives a fully filled element
        // even when the source element lacked some attributes.
        XmlAttribute stackMinSize_xml = xml.CreateAttribute("stackMinSize");
        stackMinSize_xml.Value = rule.stackMinSize.ToString();
        rule_xml.Attributes.Append(stackMinSize_xml);

        XmlAttribute stackMaxSize_xml = xml.CreateAttribute("stackMaxSize");
        stackMaxSize_xml.Value = rule.stackMaxSize.ToString();
        rule_xml.Attributes.Append(stackMaxSize_xml);

        XmlAttribute spawnSpeedMin_xml = xml.CreateAttribute("spawnSpeedMin");
        // Written with the invariant culture, so the text always uses a decimal point, which
        // matches how serialize parses it.
        spawnSpeedMin_xml.Value = rule.spawnSpeedMin.ToString(CultureInfo.InvariantCulture);
        rule_xml.Attributes.Append(spawnSpeedMin_xml);

        XmlAttribute spawnSpeedMax_xml = xml.CreateAttribute("spawnSpeedMax");
        spawnSpeedMax_xml.Value = rule.spawnSpeedMax.ToString(CultureInfo.InvariantCulture);
        rule_xml.Attributes.Append(spawnSpeedMax_xml);

        XmlAttribute gravityMin_xml = xml.CreateAttribute("gravityMin");
        gravityMin_xml.Value = rule.gravityMin.ToString(CultureInfo.InvariantCulture);
        rule_xml.Attributes.Append(gravityMin_xml);

        XmlAttribute gravityMax_xml = xml.CreateAttribute("gravityMax");
        gravityMax_xml.Value = rule.gravityMax.ToString(CultureInfo.InvariantCulture);
        rule_xml.Attributes.Append(gravityMax_xml);

        XmlAttribute spawnFreezeMin_xml = xml.CreateAttribute("spawnFreezeMin");
        spawnFreezeMin_xml.Value = rule.spawnFreezeMin.ToString();
        rule_xml.Attributes.Append(spawnFreezeMin_xml);

        XmlAttribute spawnFreezeMax_xml = xml.CreateAttribute("spawnFreezeMax");
        spawnFreezeMax_xml.Value = rule.spawnFreezeMax.ToString();
        rule_xml.Attributes.Append(spawnFreezeMax_xml);

        XmlAttribute spawnKillMin_xml = xml.CreateAttribute("spawnKillMin");
        spawnKillMin_xml.Value = rule.spawnKillMin.ToString();
        rule_xml.Attributes.Append(spawnKillMin_xml);

        XmlAttribute spawnKillMax_xml = xml.CreateAttribute("spawnKillMax");
        spawnKillMax_xml.Value = rule.spawnKillMax.ToString();
        rule_xml.Attributes.Append(spawnKillMax_xml);

        XmlAttribute spawnKillQuantityMin_xml = xml.CreateAttribute("spawnKillQuantityMin");
        spawnKillQuantityMin_xml.Value = rule.spawnKillQuantityMin.ToString();
        rule_xml.Attributes.Append(spawnKillQuantityMin_xml);

        XmlAttribute spawnKillQuantityMax_xml = xml.CreateAttribute("spawnKillQuantityMax");
        spawnKillQuantityMax_xml.Value = rule.spawnKillQuantityMax.ToString();
        rule_xml.Attributes.Append(spawnKillQuantityMax_xml);

        // Uses the same invariant formatting as the speed and gravity values, so kill gravity
        // survives a locale change between writing and reading.
        XmlAttribute killGravityMin_xml = xml.CreateAttribute("killGravityMin");
        killGravityMin_xml.Value = rule.killGravityMin.ToString(CultureInfo.InvariantCulture);
        rule_xml.Attributes.Append(killGravityMin_xml);

        XmlAttribute killGravityMax_xml = xml.CreateAttribute("killGravityMax");
        killGravityMax_xml.Value = rule.killGravityMax.ToString(CultureInfo.InvariantCulture);
        rule_xml.Attributes.Append(killGravityMax_xml);

        // The last pair. A new field needs both a read block above and a write block here under
        // the same attribute name, or it is lost on a round trip.
        XmlAttribute goldenSmightyMin_xml = xml.CreateAttribute("goldenSmightyMin");
        goldenSmightyMin_xml.Value = rule.goldenSmightyMin.ToString();
        rule_xml.Attributes.Append(goldenSmightyMin_xml);

        XmlAttribute goldenSmightyMax_xml = xml.CreateAttribute("goldenSmightyMax");
        goldenSmightyMax_xml.Value = rule.goldenSmightyMax.ToString();
        rule_xml.Attributes.Append(goldenSmightyMax_xml);

        // The returned node has no parent, and its OwnerDocument is the local XmlDocument.
        return rule_xml;
    }
}

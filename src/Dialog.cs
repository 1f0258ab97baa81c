/*
 * Holds one line of dialog as read from XML, with its end callback attached at run time and
 * skipped by the serializer.
 */
using System.Xml;
using System.Xml.Serialization;

public class Dialog
{
    [XmlAttribute("hideOnEnd")]
    public string HideOnEnd;
    public string Speaker;
    public string Speech;
    public string Portrait;
    public string Portrait2;
    public string Sound;
    public float Duration;
    /// <summary>
    /// Stays 1 when the XML gives no PlaySpeed; DialogCanvas divides typing time by it.
    /// </summary>
    public float PlaySpeed = 1.0f;

    [XmlAttribute("event")]
    public string Event;

    [XmlIgnore]
    public DialogSequenceEndDelegate OnDialogEnd;

    public Dialog()
    {
    }

    /// <summary>
    /// Null or empty means false; XmlConvert accepts true, false, 1 or 0 and throws FormatException
    /// on other text.
    /// </summary>
    public bool ShouldHideOnEnd()
    {
        if(string.IsNullOrEmpty(HideOnEnd))
        {
            return false;
        }
        return XmlConvert.ToBoolean(HideOnEnd);
    }

    public void RunDialogEnd()
    {
        if (OnDialogEnd != null)
        {
            OnDialogEnd();
        }
    }
}

/// <summary>
/// Pairs an element with a Strength value, which comes either from a percent passed through
/// Globals.PercentToClampedFloat or from a reader, and saves the element and then the strength.
/// </summary>
public class ElementAffinity
{
    public eElements Element;
    public float Strength;

    public ElementAffinity(eElements _Element, int _Percent)
    {
        Element = _Element;
        Strength = Globals.PercentToClampedFloat(_Percent);
    }

    public ElementAffinity(EncryptedBinaryReader _Packer)
    {
        // The read order here must match the write order in Serialize, or loading will misread the
        // save.
        Element = _Packer.ReadEnum<eElements>();
        Strength = _Packer.ReadFloat();
    }

    public bool HasElement()
    {
        // Neutral counts as having no element.
        return Element != eElements.Neutral;
    }

    public void Serialize(EncryptedFileWriter _Packer)
    {
        _Packer.Write(Element);
        _Packer.Write(Strength);
    }

}

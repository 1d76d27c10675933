/*
 * Pairs one hero attribute with a text value given at construction.
 */
using System;

public class HeroAttributeEntry
{
    public eHeroAttributes Attribute;

    public string Value;

    public HeroAttributeEntry(eHeroAttributes attribute, string answerText)
    {
        Attribute = attribute;
        Value = answerText;
    }
}

/*
 * Splits a string row into gender tag, singular and plural, reusing singular when only two items
 * exist.
 */
using System.Collections.Generic;

public class NounForms {
    public string GenderTag;
    public string Singular;
    public string Plural;

    public NounForms( List<string> forms ) {
        GenderTag = forms[ 0 ];
        Singular = forms[ 1 ];
        Plural = forms.Count > 2 ? forms[ 2 ] : Singular;
    }
}

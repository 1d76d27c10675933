/*
 * Expands a template by replacing each starred token with a generated noun phrase built from the
 * NounData tables, adding German articles and adjective endings when German is active. The first
 * expansion writes its random picks to indexLog, and later expansions replay them, so the same
 * template and log give the same phrase. Sentences are capitalized once, after every token is
 * replaced.
 */
using System;
using System.Collections.Generic;

public class PhraseTemplate {
    private string template;

    /// <summary>
    /// Per token, in template order: the group's position in the bracket list, the noun form index,
    /// then the name index unless the group is NounAbstract. A log that is empty on entry means
    /// record, while a filled one means replay.
    /// </summary>
    public List<int> indexLog;

    public PhraseTemplate( string template ) {
        this.template = template;
    }

    /// <summary>
    /// Only NS counts as singular, and any other two-character number code is treated as plural.
    /// </summary>
    public static readonly string NominativeSingular = "NS";
    public static readonly string NominativePlural = "NP";
    public static readonly char IndefiniteArticleCode = 'A';
    public static readonly char DefiniteArticleCode = 'C';
    public static readonly char VerbCode = 'V';
    public static readonly char PluralCode = 'P';
    public static readonly char QuantifierCode = 'Q';
    public static readonly char SuffixCode = 'S';
    public static readonly char TitleCode = 'T';

    public string ExpandTemplate() {
        string result = template;
        bool isGerman = GameSettings.CurrentLanguage == GameSettings.eLanguages.German;
        int logPosition = 0;

        // Decided once per call, so either every token records fresh picks or every token reads
        // them back at logPosition.
        bool recordIndices = Extensions.GeneralExtensions.IsEmpty( indexLog );

        while ( result.Contains( "*" ) ) {
            int start = result.IndexOf( "*" );
            string token = result.Substring( start + 1 );

            // An opening star with no closing star ends expansion and leaves the rest of the text
            // unchanged.
            if ( !token.Contains( "*" ) ) {
                break;
            }

            token = Extensions.GeneralExtensions.TrimAfterFirst( token, "*" );
            token = token.ToUpper();

            string replacement = string.Empty;

            // Example: token CNS[FOOD,PLACE] gives number code NS, flag C and groups NOUNFOOD and
            // NOUNPLACE. The part before the bracket needs at least two characters, or Substring
            // throws.
            string codes = Extensions.GeneralExtensions.TrimAfterFirst( token, "[" );
            string numberCode = codes.Substring( codes.Length - 2 );
            codes = codes.Substring( 0, codes.Length - 2 );
            string[] groupNames = token.Substring( token.IndexOf( "[" ) + 1 ).Replace( "]", string.Empty ).Split( new char[] { ',' } );
            List<NounData.eNounGroups> groups = new List<NounData.eNounGroups>();

            for ( int index = 0; index < groupNames.Length; index++ ) {
                groups.Add( Globals.ParseEnum<NounData.eNounGroups>( "NOUN" + groupNames[ index ] ) );
            }

            if ( recordIndices ) {
                indexLog.Add(
                    Extensions.GeneralExtensions.RandomIndex<NounData.eNounGroups>( groups ) );
            }

            // The logged value is a position in this token's bracket list, so replay depends on
            // the same list order and the same loaded tables.
            NounData.eNounGroups group = groups[ indexLog[ logPosition ] ];
            logPosition++;

            if ( recordIndices ) {
                indexLog.Add(
                    Extensions.GeneralExtensions.RandomIndex<NounForms>(
                        NounData.NounFormsByGroup[ ( int )group ] ) );
            }

            NounForms forms = NounData.NounFormsByGroup[ ( int )group ][ indexLog[ logPosition ] ];
            logPosition++;

            bool isSingular = numberCode == NominativeSingular;
            bool usePlural = false;
            bool useArticle = false;
            bool useDefinite = false;
            bool useVerb = false;
            bool useSuffix = false;
            bool useTitle = false;
            bool useQuantifier = false;

            for ( int charIndex = 0; charIndex < codes.Length; charIndex++ ) {
                char code = codes[ charIndex ];

                if ( code == PluralCode ) {
                    usePlural = true;
                }

                if ( code == QuantifierCode ) {
                    usePlural = true;
                    useQuantifier = true;
                }

                if ( code == IndefiniteArticleCode ) {
                    useArticle = true;
                }

                if ( code == DefiniteArticleCode ) {
                    useArticle = true;
                    useDefinite = true;
                }

                if ( code == SuffixCode ) {
                    useSuffix = true;
                }

                if ( code == TitleCode ) {
                    useTitle = true;
                }

                if ( code == VerbCode ) {
                    useVerb = true;
                }
            }

            GermanGrammar.eGERGenders gender = GermanGrammar.GetGenderFromWord( forms.GenderTag );
            string adjective = string.Empty;

            // Non-abstract groups prefix a name from NounNamesByGroup plus a space and use one
            // extra log entry.
            if ( group != NounData.eNounGroups.NounAbstract ) {
                if ( recordIndices ) {
                    indexLog.Add(
                        Extensions.GeneralExtensions.RandomIndex<string>( NounData.NounNamesByGroup[ ( int )group ] ) );
                }

                adjective = NounData.NounNamesByGroup[ ( int )group ][ indexLog[ logPosition ] ];
                logPosition++;

                // Plural flag: weak ending, by gender if singular, otherwise slot 1. Title or
                // verb: weak slot 1. Otherwise: strong ending by gender if singular, otherwise
                // strong slot 2.
                if ( isGerman ) {
                    if ( usePlural ) {
                        if ( isSingular ) {
                            adjective += GermanGrammar.AdjectiveEndingsWeak[ ( int )gender ];
                        }
                        else {
                            adjective += GermanGrammar.AdjectiveEndingsWeak[ 1 ];
                        }
                    }
                    else if ( useTitle || useVerb ) {
                        adjective += GermanGrammar.AdjectiveEndingsWeak[ 1 ];
                    }
                    else if ( isSingular ) {
                        adjective += GermanGrammar.AdjectiveEndingsStrong[ ( int )gender ];
                    }
                    else {
                        adjective += GermanGrammar.AdjectiveEndingsStrong[ 2 ];
                    }
                }

                adjective += " ";
            }

            string article = string.Empty;

            // German checks definite, then accusative, dative and nominative indefinite, in that
            // priority. Other languages get a or an.
            if ( useArticle ) {
                if ( isGerman ) {
                    if ( useDefinite ) {
                        article = GermanGrammar.DefiniteArticles[ ( int )gender ];
                    }
                    else if ( usePlural ) {
                        article = GermanGrammar.IndefiniteArticlesAccusative[ ( int )gender ];
                    }
                    else if ( useTitle ) {
                        article = GermanGrammar.IndefiniteArticlesDative[ ( int )gender ];
                    }
                    else {
                        article = GermanGrammar.IndefiniteArticles[ ( int )gender ];
                    }
                }
                else {
                    article = "a";

                    // A leading pCHAR_PARAGRAPH on the name selects an and is stripped so it never
                    // reaches the output.
                    if ( adjective.Length > 0 && adjective[ 0 ] == Globals.pCHAR_PARAGRAPH ) {
                        article = "an";
                        adjective = adjective.Substring( 1 );
                    }
                }

                article += " ";
            }

            // The verb code overrides any article chosen above with the contracted form for the
            // gender.
            if ( useVerb ) {
                article = GermanGrammar.ContractedArticles[ ( int )gender ];
                article += " ";
            }

            string possessive = string.Empty;

            if ( useSuffix ) {
                if ( isSingular ) {
                    possessive += GermanGrammar.PossessiveArticles[ ( int )gender ];
                }
                else {
                    possessive += GermanGrammar.PossessiveArticles[ 2 ];
                }

                possessive += " ";
            }

            replacement = possessive + article + adjective;

            if ( isSingular ) {
                replacement += forms.Singular;
            }
            else {
                replacement += forms.Plural;

                // A plural non-abstract token without Q that does not end in one of
                // NounEndingLetters gets the first of them appended.
                if ( usePlural && !useQuantifier && group != NounData.eNounGroups.NounAbstract ) {
                    int lastIndex = replacement.Length - 1;
                    char lastChar = replacement[ lastIndex ];

                    if ( !GermanGrammar.NounEndingLetters.Contains( lastChar ) ) {
                        replacement += GermanGrammar.NounEndingLetters[ 0 ];
                    }
                }
            }

            if ( replacement == string.Empty ) {
                replacement = token;
            }

            // Replaces the token and both stars (token length plus two), then searches again from
            // the start, so a star inside a replacement would be read as a new token.
            result = Extensions.GeneralExtensions.ReplaceSubstring( result, start, token.Length + 2, replacement );
        }

        result = GermanGrammar.CapitalizeSentences( result );

        return result;
    }
}

/// <summary>
/// Turns text entries of the form "weight%data" into weighted items appended to the caller's list,
/// with an entry lacking "%" getting weight 100; the single-string overload wraps a non-empty entry
/// in a list and delegates.
/// </summary>
public class WeightedItem {
    //<weight, perkactionData>
    public float Weight;
    public string Text;

    public WeightedItem(int weightPercent, string text) {
        this.Weight = Globals.PercentToClampedFloat(weightPercent);
        this.Text = text;
    }

    public static void ParseWeightedItems(string entry, ref System.Collections.Generic.List<WeightedItem> items) {
        if (entry != string.Empty) {
            var listofPerks = new System.Collections.Generic.List<string>();
            listofPerks.Add(entry);
            WeightedItem.ParseWeightedItems(listofPerks, ref items);
        }
    }

    public static void ParseWeightedItems(System.Collections.Generic.List<string> entries, ref System.Collections.Generic.List<WeightedItem> items) {
        foreach (string s in entries) {
            // An exception, such as a non-numeric weight, drops only this entry; later entries are
            // still parsed.
            try {
                int weight = 100;
                string perkActionData = s;
                if (s.Contains("%")) {
                        // For "25% foo", weight becomes 25 and text "foo" after trimming; anything
                        // after a second "%" is discarded.
                        weight = int.Parse(s.Split('%')[0]);
                        perkActionData = s.Split('%')[1];
                }
                items.Add(new WeightedItem(weight, perkActionData.Trim()));
            } catch (System.Exception) {
            }
        }
    }
}
